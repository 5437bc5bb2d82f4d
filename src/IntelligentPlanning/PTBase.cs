/*
 * The base of every platform adapter: what the main window and the results feed call, the state an
 * adapter keeps (line, draw, prize, VR login), and the shared rules (VR lotteries, login again,
 * the prize of one bet of a play).
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text.RegularExpressions;

namespace IntelligentPlanning
{
    /// <summary>
    /// Each platform implements the abstract members. For a bet, FrmMain calls DoRefreshToken,
    /// VRWebLoginMain, BetsMain and GetReturnString in that order, then AgainLoginMain when
    /// IsBreakConnect has been set.
    /// </summary>
    public abstract class PTBase
    {
        public AccountFunc accountFunc;
        /// <summary>平台标识</summary>
        public string PTID = "";
        /// <summary>用户选择的线路,结尾不带/</summary>
        public string PTLine = ConfigurationManager.AppSettings["Line"];
        /// <summary>下一期期号</summary>
        public string Expect = "";
        /// <summary>掉线,需要重新登录</summary>
        public bool IsBreakConnect;
        public string Prize = "";
        public string Rebate = "";
        public Dictionary<string, string> PrizeStorage = new Dictionary<string, string>();
        public bool IsNoDividendDirectAgent;
        public bool IsLoginVR;
        /// <summary>
        /// GetVRHostLine parses VRUrl as a Uri, so it has to hold an absolute address before that
        /// call; the empty default throws.
        /// </summary>
        public string VRUrl = "";

        public abstract string GetLoginLine();
        public abstract string GetIndexLine();
        public abstract string GetVerifyQuestion();
        public abstract string GetIndexCode(ConfigurationStatus.LotteryType pType);
        public abstract string GetAccountsMemLine(ConfigurationStatus.LotteryType pType);
        public abstract string GetBetsLine(ConfigurationStatus.LotteryType pType);
        public abstract string GetLotteryLine(ConfigurationStatus.LotteryType pType, bool pAll = false);
        public abstract string GetQuitPTLine();
        public abstract string GetVRLoginLine();
        public abstract void QuitPT();
        public abstract bool CheckReturn(string pResponseText, bool pIsChange);
        public abstract string GetReturn(string pResponseText);
        public abstract bool CheckBreakConnect(string pHint);
        public abstract string GetReturnString(string pResponseText);
        public abstract string GetPTLotteryName(ConfigurationStatus.LotteryType pType);
        public abstract void GetAccountsMem(ConfigurationStatus.LotteryType pType, ConfigurationStatus.SCAccountData pInfo);
        public abstract bool WebLoginMain(string pID, string pW, ref string pHint);
        public abstract void DoRefreshToken();
        public abstract bool VRWebLoginMain(ConfigurationStatus.LotteryType pType);
        public abstract bool BetsMain(List<ConfigurationStatus.SCPlan> planList, ref string pHint);
        public abstract bool BetsMain(ConfigurationStatus.SCPlan plan, ref string pHint);
        public abstract string GetNumberList(List<string> pNumberList, string playName, List<int> pRXWZ = null);
        public abstract string GetRXWZString(List<int> pRXWZ);
        public abstract string GetPlayMethodID(ConfigurationStatus.LotteryType pType, string playName);
        public abstract string GetBetsLotteryID(ConfigurationStatus.LotteryType pType);

        public string GetLine()
        {
            return PTLine;
        }

        /// <summary>线路的主机名(不带端口),也是Cookie的域</summary>
        public string GetHostLine()
        {
            // Uri.Host drops the scheme, port and path. PTLine must be an absolute address, or
            // this throws.
            return new Uri(GetLine()).Host;
        }

        /// <summary>Cookie要复制到VR的线路地址</summary>
        public string GetUrlLine()
        {
            // PTLine is kept without a trailing slash, so appending "/" gives the site root.
            return GetLine() + "/";
        }

        public string GetVRHostLine()
        {
            return new Uri(VRUrl).Host;
        }

        /// <summary>彩种名称含VR的在VR平台投注</summary>
        public bool CheckLotteryIsVR(ConfigurationStatus.LotteryType pType)
        {
            // The name comes from Lotteries.json through CommonMethod, not from this adapter's
            // GetPTLotteryName.
            return CommonMethod.GetPTLotteryName(pType).Contains("VR");
        }

        /// <summary>掉线后用保存的账号密码重新登录</summary>
        public bool AgainLoginMain(ConfigurationStatus.LotteryType pType, string pHtml)
        {
            // pHtml is only written to the log. The hint from the new login is discarded, and only
            // its success is returned.
            string hint = "";
            LogFunction.WriteLog("重新登录:" + pHtml);
            return WebLoginMain(accountFunc.scAccountData.ID, accountFunc.scAccountData.PW, ref hint);
        }

        /// <summary>
        /// 平台奖金(2元1000倍赔率,如1960)换算成玩法单注奖金
        /// </summary>
        public virtual string GetPrize(ConfigurationStatus.LotteryType pType, string playName)
        {
            // The group is that of the lottery currently chosen in the window, not of pType; every
            // group other than GPSSC gets Prize unchanged.
            if (accountFunc.configurationStatus.Lottery.Group != ConfigurationStatus.LotteryGroup.GPSSC)
            {
                return Prize;
            }
            double prize = Convert.ToDouble(Prize);
            if (playName.Contains("龙虎"))
            {
                // 龙虎 is checked first: 1960 / 450 gives about 4.3556, and a 大小单双 play gives 1960 /
                // 250 = 7.84.
                return (prize / 450).ToString();
            }
            if (playName.Contains("大小单双"))
            {
                return (prize / 250).ToString();
            }
            int stars = 0;
            // The first match wins: 五星 first, then the four-, three- and two-digit names, then
            // 定位胆.
            if (playName.Contains("五星")) stars = 5;
            else if (playName.Contains("前四") || playName.Contains("后四") || playName.Contains("任四")) stars = 4;
            else if (playName.Contains("前三") || playName.Contains("中三") || playName.Contains("后三") || playName.Contains("任三")) stars = 3;
            else if (playName.Contains("前二") || playName.Contains("后二") || playName.Contains("任二")) stars = 2;
            else if (playName.Contains("定位胆")) stars = 1;
            // A play with none of these names gets Prize unchanged.
            if (stars == 0)
            {
                return Prize;
            }
            double divisor = 1;
            // A trailing 组选N, such as 组选60, divides by N. Otherwise 组三, 混合组选 or three-digit 组选包胆
            // divide by 3, 组六 by 6, and two-digit 组选 by 2.
            Match match = Regex.Match(playName, "组选(\\d+)$");
            if (match.Success) divisor = Convert.ToDouble(match.Groups[1].Value);
            else if (playName.Contains("组三") || playName.Contains("混合组选") || (stars == 3 && playName.Contains("组选包胆"))) divisor = 3;
            else if (playName.Contains("组六")) divisor = 6;
            else if (stars == 2 && playName.Contains("组选")) divisor = 2;
            // Examples with Prize 1960: 后三 gives 1960, 后三组六 gives about 326.67, 定位胆 gives 19.6,
            // 前二组选 gives 98 and 五星 gives 196000. ToString uses the current culture.
            return (prize * Math.Pow(10, stars - 3) / divisor).ToString();
        }
    }
}
