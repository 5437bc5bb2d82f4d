/*
 * Shared helpers for the adapter tests. They start one platform per test process on a free port
 * and point adapters at it, log in with the fixed password, and build bet plans for the platform's
 * next expect. They also read balances from the platform data and run a background thread that
 * answers input dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using PlatformStandIn;
using static IntelligentPlanning.ConfigurationStatus;

namespace IntelligentPlanning.Tests
{
    /// <summary>Starts the platform stand-in once, on a free port, and joins DDYL to it as the program does.</summary>
    public static class StandIn
    {
        public static readonly int Port = FreePort();
        public static string Line => $"http://dd.platform.test:{Port}";

        /// <summary>
        /// Runs once, on first use of StandIn, so every test class shares one platform and its data
        /// loaded from platform.json.
        /// </summary>
        static StandIn()
        {
            Platform.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.json"));
            Platform.Start(Port);
        }

        public static int FreePort()
        {
            // Port 0 asks the OS for any free loopback port. The listener is stopped so that the
            // caller can bind the port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static DDYL Join(LotteryType pType, string pLine = null)
        {
            // The cast throws if FrmMain created an adapter other than DDYL. A null line means the
            // shared platform.
            var pt = (DDYL)DdylRulesTests.Join(pType);
            pt.PTLine = pLine ?? Line;
            return pt;
        }

        public static DDYL Login(LotteryType pType, string pID = "player1", string pLine = null)
        {
            var pt = Join(pType, pLine);
            string hint = "";
            // The account data gets the same id and password that the login uses. A failed login
            // throws with the hint as its message, so the test stops at setup.
            pt.accountFunc.scAccountData.ID = pID;
            pt.accountFunc.scAccountData.PW = "pass123";
            if (!pt.WebLoginMain(pID, "pass123", ref hint)) throw new Exception(hint);
            return pt;
        }

        public static SCPlan Plan(LotteryType pType, string pPlay, string pNumbers, double pMoney = 2, int pTimes = 1)
        {
            // Builds one number group under key "1", with its times under the same key, for the
            // platform's current next expect.
            var plan = new SCPlan { Type = pType, Play = pPlay, Money = pMoney, CurrentExpect = Platform.NextExpect };
            plan.PlayNumberDic[pPlay] = new Dictionary<string, string> { { "1", pNumbers } };
            plan.TimesDic["1"] = pTimes;
            return plan;
        }

        /// <summary>
        /// First throws if no account has the id.
        /// </summary>
        public static double Balance(string pID = "player1") => Platform.Data.Accounts.First(t => t.Id == pID).Balance;

        /// <summary>Answers the next input dialog as a user would: reads it, types, presses 确定.</summary>
        public static void AnswerDialog(Func<Form, string> pAnswer)
        {
            new Thread(() =>
            {
                // Polls up to 200 times, 100 ms apart (about 20 seconds), for an open form with a
                // txtInput box and a created handle. It answers one dialog, then ends.
                for (int i = 0; i < 200; i++)
                {
                    Thread.Sleep(100);
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(t => t.Controls.ContainsKey("txtInput"));
                    if (form == null || !form.IsHandleCreated) continue;
                    // Invoke runs the answer on the form's own thread, as WinForms controls
                    // require.
                    form.Invoke((Action)(() =>
                    {
                        form.Controls["txtInput"].Text = pAnswer(form);
                        ((Button)form.AcceptButton).PerformClick();
                    }));
                    return;
                }
            }) { IsBackground = true }.Start();
        }
    }
}
