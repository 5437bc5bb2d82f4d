using System.Threading;
using System.Windows.Forms;
using Utility;
using Xunit;

namespace IntelligentPlanning.Tests
{
    /// <summary>The stand-in with its feed where the window looks for it: port 443 of the line's host.</summary>
    public sealed class StandInOn443 : StandInProcess
    {
        public StandInOn443() : base(443, 5)
        {
        }
    }

    public class FrmMainTests : IClassFixture<StandInOn443>
    {
        private readonly StandInOn443 standIn;

        public FrmMainTests(StandInOn443 pStandIn)
        {
            standIn = pStandIn;
        }

        [Fact]
        public void LoginAndBetThroughTheWindow()
        {
            WebSocketHelper.ws?.Close();
            var form = new FrmMain();
            form.Show();
            Control Find(string pName) => form.Controls[pName];
            Find("txtLine").Text = $"http://dd.platform.test:{standIn.HttpPort}";
            Find("txtID").Text = "player1";
            Find("txtPW").Text = "pass123";
            ((ComboBox)Find("cboLottery")).SelectedItem = "以太坊1分彩";
            ((Button)Find("btnLogin")).PerformClick();
            Assert.Equal("登录成功", Find("lblHint").Text);
            Assert.Equal("1000", Find("lblBalance").Text);

            for (int i = 0; i < 150 && Find("lblExpect").Text == ""; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.Matches("^\\d{12}$", Find("lblExpect").Text);
            Assert.NotEmpty(((ListBox)Find("lstOpenData")).Items);

            Find("txtNumber").Text = "13";
            Find("txtTimes").Text = "3";
            ((Button)Find("btnBets")).PerformClick();
            Assert.Equal("投注成功", Find("lblHint").Text);
            Assert.Equal("994", Find("lblBalance").Text);
            Assert.Equal("奖金 19.6", Find("lblPrize").Text);
            form.Close();
        }
    }
}
