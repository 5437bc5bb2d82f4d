/*
 * The main window: the platform adapter and settings it creates, the draws it shows, and the
 * bet host through which the results feed hands draws in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace IntelligentPlanning
{
    public class FrmMain : Form
    {
        public static PTBase ptBase;
        public static ConfigurationStatus configurationStatus;
        /// <summary>开奖号码,最新的在前</summary>
        public static List<OpenData> openDatas = new List<OpenData>();
        public static BetHost betHost = new BetHost();

        /// <summary>创建设置、账号(带平台配置)和平台</summary>
        public static void CreatePT()
        {
            configurationStatus = new ConfigurationStatus();
            AccountFunc accountFunc = new AccountFunc { configurationStatus_0 = configurationStatus };
            accountFunc.scaccountData_0 = new ConfigurationStatus.SCAccountData
            {
                PTID = "DDYL",
                Configuration = JsonConvert.DeserializeObject<ConfigurationStatus.PTConfiguration>(
                    File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "DDYL.json")))
            };
            ptBase = new DDYL { accountFunc = accountFunc, PTID = "DDYL" };
            accountFunc.ptbase_0 = ptBase;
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
            string[] items = pOpenCode.Split('\t');
            lock (FrmMain.openDatas)
            {
                FrmMain.openDatas.Insert(0, new OpenData { Expect = items[0], Code = items[1] });
            }
        }
    }
}
