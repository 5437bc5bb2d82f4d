/*
 * The main window: the platform adapter and settings it creates, the draws it shows, and the
 * bet host through which the results feed hands draws in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Utility;

namespace IntelligentPlanning
{
    /// <summary>
    /// The static fields are shared with the results feed and the adapter code. ptBase and
    /// configurationStatus stay null until CreatePT runs, which the constructor does first.
    /// </summary>
    public class FrmMain : Form
    {
        public static PTBase ptBase;
        public static ConfigurationStatus configurationStatus;
        /// <summary>开奖号码,最新的在前</summary>
        public static List<OpenData> openDatas = new List<OpenData>();
        /// <summary>
        /// Draws arrive through betHost.web365api.SetOpenCode, which stores them in openDatas and
        /// asks Instance to redraw.
        /// </summary>
        public static BetHost betHost = new BetHost();
        /// <summary>打开的主窗口</summary>
        public static FrmMain Instance;

        private readonly TextBox txtLine, txtID, txtPW, txtPlay, txtNumber, txtRXWZ, txtMoney, txtTimes;
        private readonly ComboBox cboLottery = new ComboBox { Name = "cboLottery", DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly Label lblBalance = new Label { Name = "lblBalance", AutoSize = true }, lblExpect = new Label { Name = "lblExpect", AutoSize = true },
            lblPrize = new Label { Name = "lblPrize", AutoSize = true }, lblHint = new Label { Name = "lblHint", AutoSize = true, ForeColor = Color.Red };
        private readonly ListBox lstOpenData = new ListBox { Name = "lstOpenData", Left = 440, Top = 10, Width = 260, Height = 420 };

        /// <summary>
        /// CreatePT has to run first because the title, the line box and the lottery names all read
        /// ptBase. Instance is set so that SetOpenCode can reach this window.
        /// </summary>
        public FrmMain()
        {
            CreatePT();
            Instance = this;
            Text = "智能计划 - " + ptBase.PTID;
            ClientSize = new Size(720, 440);
            int top = 10;
            // Row puts a label and the control at the running top, then moves top down by 30, so
            // rows stack in call order and the hint ends up below the last row.
            Control Row(string pLabel, Control pControl)
            {
                Controls.Add(new Label { Text = pLabel, Left = 10, Top = top + 3, Width = 50 });
                pControl.Left = 70;
                pControl.Top = top;
                Controls.Add(pControl);
                top += 30;
                return pControl;
            }
            TextBox Box(string pName, string pText) => new TextBox { Name = pName, Text = pText, Width = 200 };
            txtLine = (TextBox)Row("线路", Box("txtLine", ptBase.GetLine()));
            txtID = (TextBox)Row("账号", Box("txtID", ""));
            txtPW = (TextBox)Row("密码", Box("txtPW", ""));
            txtPW.UseSystemPasswordChar = true;
            cboLottery.Items.AddRange(ConfigurationStatus.LotteryList.Select(t => (object)ptBase.GetPTLotteryName(t.Type)).ToArray());
            // The index maps straight into LotteryList because the items were added in the list's
            // order.
            cboLottery.SelectedIndexChanged += (sender, e) => configurationStatus.Lottery = ConfigurationStatus.LotteryList[cboLottery.SelectedIndex];
            Row("彩种", cboLottery);
            Button btnLogin = (Button)Row("", new Button { Name = "btnLogin", Text = "登录" });
            btnLogin.Click += (sender, e) => Login();
            Row("余额", lblBalance);
            Row("下期", lblExpect);
            txtPlay = (TextBox)Row("玩法", Box("txtPlay", "定位胆万位"));
            txtNumber = (TextBox)Row("号码", Box("txtNumber", ""));
            txtRXWZ = (TextBox)Row("位置", Box("txtRXWZ", ""));
            txtMoney = (TextBox)Row("单位", Box("txtMoney", "2"));
            txtTimes = (TextBox)Row("倍数", Box("txtTimes", "1"));
            Button btnBets = (Button)Row("", new Button { Name = "btnBets", Text = "投注" });
            btnBets.Click += (sender, e) => Bets();
            Controls.Add(lblPrize);
            lblPrize.Location = new Point(160, btnBets.Top + 5);
            Controls.Add(lblHint);
            lblHint.Location = new Point(10, top);
            Controls.Add(lstOpenData);
            // Setting index 0 fires the handler above, so the chosen lottery matches the box
            // before any login or bet.
            cboLottery.SelectedIndex = 0;
            // Closing the window logs out through the adapter's QuitPT.
            FormClosing += (sender, e) => ptBase.QuitPT();
        }

        private void ShowHint(string pHint)
        {
            lblHint.Text = pHint;
        }

        private void ShowBalance()
        {
            ptBase.GetAccountsMem(configurationStatus.Lottery.Type, ptBase.accountFunc.scAccountData);
            lblBalance.Text = ptBase.accountFunc.scAccountData.BankBalance.ToString();
        }

        private void Login()
        {
            // Trailing slashes are trimmed so PTLine keeps its no-slash rule, which GetUrlLine
            // relies on when it appends "/".
            ptBase.PTLine = txtLine.Text.TrimEnd('/');
            ptBase.accountFunc.scAccountData.ID = txtID.Text;
            ptBase.accountFunc.scAccountData.PW = txtPW.Text;
            string hint = "";
            // On failure only the adapter's hint is shown. The balance is not read and the results
            // feed is not started.
            if (!ptBase.WebLoginMain(txtID.Text, txtPW.Text, ref hint))
            {
                ShowHint(hint);
                return;
            }
            ShowHint("登录成功");
            ShowBalance();
            // The feed runs on a pool thread so the window stays responsive, and it is given only
            // the line's host name.
            Task.Run(() => WebSocketHelper.Start(ptBase.GetHostLine()));
        }

        private void Bets()
        {
            var type = configurationStatus.Lottery.Type;
            string play = txtPlay.Text;
            // Before every bet, the token is refreshed and the VR login is tried; a failed VR
            // login stops the bet.
            ptBase.DoRefreshToken();
            if (!ptBase.VRWebLoginMain(type))
            {
                ShowHint("VR登录失败");
                return;
            }
            // 下期: the feed's next draw of this lottery, else the platform's draw info
            string expect;
            // The feed is keyed by the lottery type's name. If it has no value, the draw number is
            // read from the platform's index reply, and a missing SerialNumber leaves it empty.
            if (WebSocketHelper.TryGetValue(type.ToString(), out var next))
            {
                expect = V6Helper.FormatExpect(next);
            }
            else
            {
                string html = "";
                HttpHelper.GetResponse(ref html, ptBase.GetIndexCode(type), "GET", string.Empty, ptBase.GetIndexLine(), 10000);
                expect = CommonMethod.GetMidString(html, "\"SerialNumber\":\"", "\"");
            }
            lblExpect.Text = expect;
            lblPrize.Text = "奖金 " + ptBase.GetPrize(type, play);
            var plan = new ConfigurationStatus.SCPlan
            {
                Type = type,
                Play = play,
                Money = Convert.ToDouble(txtMoney.Text),
                CurrentExpect = expect,
                RXWZ = txtRXWZ.Text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => Convert.ToInt32(t) - 1).ToList()
            };
            // The plan holds one number key, "1", under the play, and the multiple is stored under
            // the same key, so AutoTimes("1") returns the typed multiple.
            plan.PlayNumberDic[play] = new Dictionary<string, string> { { "1", txtNumber.Text } };
            plan.TimesDic["1"] = Convert.ToInt32(txtTimes.Text);
            string hint = "";
            ptBase.BetsMain(plan, ref hint);
            ShowHint(ptBase.GetReturnString(hint));
            // If the adapter marked the connection as lost, the saved account logs in again and
            // the flag is then cleared; the result of that login is not checked.
            if (ptBase.IsBreakConnect)
            {
                ptBase.AgainLoginMain(type, hint);
                ptBase.IsBreakConnect = false;
            }
            // The balance is read again after every attempt, whether the bet succeeded or failed.
            ShowBalance();
        }

        /// <summary>显示开奖和下期期号(可在其他线程调用)</summary>
        public void ShowOpenDatas()
        {
            // Before the window handle exists, BeginInvoke cannot be used, so draws that arrive
            // early are only stored.
            if (!IsHandleCreated) return;
            BeginInvoke((Action)(() =>
            {
                // This takes the same lock as SetOpenCode, so the list is not changed while it is
                // being copied into the list box.
                lock (openDatas)
                {
                    lstOpenData.Items.Clear();
                    lstOpenData.Items.AddRange(openDatas.Select(t => (object)(t.Expect + "  " + t.Code)).ToArray());
                }
                lblExpect.Text = ptBase.Expect;
            }));
        }

        /// <summary>创建设置、账号(带平台配置)和平台</summary>
        public static void CreatePT()
        {
            // The platform is fixed to DDYL and its settings come from Data\DDYL.json. The account
            // and the adapter are linked both ways, so each can reach the other.
            configurationStatus = new ConfigurationStatus();
            AccountFunc accountFunc = new AccountFunc { configurationStatus = configurationStatus };
            accountFunc.scAccountData = new ConfigurationStatus.SCAccountData
            {
                PTID = "DDYL",
                Configuration = JsonConvert.DeserializeObject<ConfigurationStatus.PTConfiguration>(
                    File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "DDYL.json")))
            };
            ptBase = new DDYL { accountFunc = accountFunc, PTID = "DDYL" };
            accountFunc.ptBase = ptBase;
        }
    }

    public class OpenData
    {
        public string Expect;
        public string Code;
    }

    public class BetHost
    {
        public Web365Api web365api = new Web365Api();
    }

    public class Web365Api
    {
        /// <summary>加入一期开奖(期号\t号码)</summary>
        public void SetOpenCode(string pOpenCode)
        {
            // The format is draw number, a tab, then the numbers. Input without a tab throws at
            // items[1] before anything is stored.
            string[] items = pOpenCode.Split('\t');
            lock (FrmMain.openDatas)
            {
                // Inserting at index 0 keeps the newest draw first.
                FrmMain.openDatas.Insert(0, new OpenData { Expect = items[0], Code = items[1] });
            }
            // Instance is null until the window has been built; until then the draw is only
            // stored.
            FrmMain.Instance?.ShowOpenDatas();
        }
    }
}
