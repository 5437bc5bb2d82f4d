/*
 * Drives the main window as a user would, against the platform program with its feed on port 443
 * and a frame every 5 seconds. It fills the login fields, presses the buttons and reads the
 * labels. Controls are looked up by name among the window's direct children.
 */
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

        /// <summary>
        /// The collection's string indexer returns null for a name it does not hold.
        /// </summary>
        private Control Find(string pName) => FrmMain.Instance.Controls[pName];

        /// <summary>Opens the window and logs in on the chosen lottery through its fields.</summary>
        private void LogIn(string pID, string pLottery)
        {
            // Closes the feed left by an earlier test before the new window starts its own.
            WebSocketHelper.ws?.Close();
            new FrmMain().Show();
            Find("txtLine").Text = $"http://dd.platform.test:{standIn.HttpPort}";
            Find("txtID").Text = pID;
            Find("txtPW").Text = "pass123";
            ((ComboBox)Find("cboLottery")).SelectedItem = pLottery;
            ((Button)Find("btnLogin")).PerformClick();
        }

        [Fact]
        public void LoginAndBetThroughTheWindow()
        {
            LogIn("player1", "以太坊1分彩");
            Assert.Equal("登录成功", Find("lblHint").Text);
            Assert.Equal("1000", Find("lblBalance").Text);

            // Pumps the message loop up to 150 times, 100 ms apart (about 15 seconds), so the
            // window can process pending updates. The 5-second interval puts at least one frame
            // inside that time.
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
            // The balance drops from 1000 to 994 for this bet at 3 times.
            Assert.Equal("994", Find("lblBalance").Text);
            Assert.Equal("奖金 19.6", Find("lblPrize").Text);
            FrmMain.Instance.Close();
        }

        [Fact]
        public void BetOnALotteryTheFeedDoesNotCarry()
        {
            LogIn("player2", "VR6.5分彩");
            Find("txtPlay").Text = "龙虎万千";
            Find("txtNumber").Text = "龙";
            ((Button)Find("btnBets")).PerformClick();
            Assert.Equal("投注成功", Find("lblHint").Text);
            Assert.Equal("998", Find("lblBalance").Text);
            // Without any feed frame for this lottery, the expect label is already filled in when
            // the bet returns.
            Assert.Matches("^\\d{12}$", Find("lblExpect").Text);
            FrmMain.Instance.Close();
        }
    }
}
