/*
 * The program's settings: the chosen lottery, the lottery list that ships beside the program, and
 * the account, platform configuration and bet plan types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace IntelligentPlanning
{
    /// <summary>
    /// LotteryList is read once, when the type is first used. A missing file or bad JSON makes
    /// every use of ConfigurationStatus throw. Each new instance starts on the list's first entry,
    /// so an empty list also throws.
    /// </summary>
    public class ConfigurationStatus
    {
        /// <summary>彩种列表(Data\Lotteries.json)</summary>
        public static readonly List<LotteryData> LotteryList = JsonConvert.DeserializeObject<List<LotteryData>>(
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Lotteries.json")));

        /// <summary>当前选择的彩种</summary>
        public LotteryData Lottery = LotteryList[0];

        public static LotteryData GetLottery(LotteryType pType)
        {
            // If several entries share a type, the first one is returned. If none has it,
            // InvalidOperationException is thrown.
            return LotteryList.First(t => t.Type == pType);
        }

        /// <summary>
        /// FrmMain looks up the results feed by type.ToString(), so renaming a member changes which
        /// feed key is read.
        /// </summary>
        public enum LotteryType
        {
            A65FC, BABTLINE1FC, BAETHLINE1FC, BABTLINE5FC, BAETHLINE5FC, TRXHF3D, TRX1F3D, TRX3F3D, TRX5F3D,
            TRXPK10, TWSSC, TRX11X5, TRX3F11X5, TRX5F11X5, NEWETHLFFC, ETHLHFC, ETHL1FC, ETHL3FC, ETHL11X5,
            ETHL3F11X5, ETHL5F11X5, ETHLHFPK10, V8ETHL5FPK10, ETHLFF3D, ETHL3F3D, ETHL5F3D, BAL1FC, V8BAL3FC,
            V8BAL5FC, BA11X5, BAL3F11X5, BAL5F11X5, BAPK10, BA5FPK10, BAL1F3D, BAL3F3D, BAL5F3D, V6HASHFFC,
            V6HASH3FC, V6HASH5FC, V6HASHHFC, V6TRXHFC, V6TRXFFC, V6TRX3FC, V6TRX5FC, ETHL5FC
        }

        public enum LotteryGroup
        {
            GPSSC, GP11X5, GPPK10, PK6, GP3D, UpDown
        }

        /// <summary>
        /// These fields are filled from Lotteries.json. Newtonsoft accepts Type and Group written
        /// either as a name or as a number.
        /// </summary>
        public class LotteryData
        {
            public LotteryType Type;
            public LotteryGroup Group;
            public string Name;
        }

        /// <summary>平台配置(Data\DDYL.json)</summary>
        public class PTConfiguration
        {
            public string EncryptKey = "";
            /// <summary>基础奖金,空为不设</summary>
            public string BasePrize = "";
            /// <summary>平台标识 → 保底赔率</summary>
            public Dictionary<string, string> MaxRebateDic = new Dictionary<string, string>();
            /// <summary>彩种 → 平台彩种ID</summary>
            public Dictionary<string, string> LotteryPlatformMapping = new Dictionary<string, string>();
        }

        /// <summary>
        /// FrmMain stores the typed ID and PW here at login, and AgainLoginMain reuses them.
        /// GetAccountsMem fills BankBalance, which the window shows.
        /// </summary>
        public class SCAccountData
        {
            public string PTID = "";
            public double BankBalance;
            public string ID = "";
            public string PW = "";
            public PTConfiguration Configuration;
        }

        public class SCPlan
        {
            public LotteryType Type;
            public string Play = "";
            /// <summary>单位(元)</summary>
            public double Money = 1;
            /// <summary>任选位置,从0开始</summary>
            public List<int> RXWZ = new List<int>();
            public string CurrentExpect = "";
            /// <summary>模拟投注,不发送</summary>
            public bool IsMNBets;
            /// <summary>玩法 → (号码键 → 号码,位置用逗号分隔)</summary>
            public Dictionary<string, Dictionary<string, string>> PlayNumberDic = new Dictionary<string, Dictionary<string, string>>();
            /// <summary>已停止的号码键</summary>
            public List<string> StopList = new List<string>();
            /// <summary>号码键 → 倍数</summary>
            public Dictionary<string, int> TimesDic = new Dictionary<string, int>();

            /// <summary>
            /// An exact, case-sensitive match against StopList; CgHelper.Bet skips every key found
            /// here.
            /// </summary>
            public bool DataStop(string pNumberKey)
            {
                return StopList.Contains(pNumberKey);
            }

            public int AutoTimes(string pNumberKey)
            {
                // A key with no entry bets at multiple 1.
                return TimesDic.TryGetValue(pNumberKey, out int times) ? times : 1;
            }

            /// <summary>按逗号拆分号码</summary>
            public List<string> GetPTNumberList(string pNumbers)
            {
                // No trimming is done and empty parts are kept: "1,,2" gives "1", "", "2".
                return pNumbers.Split(',').ToList();
            }
        }
    }
}
