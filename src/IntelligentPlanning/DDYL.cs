/*
 * Drives one betting platform through its web API: it builds endpoint URLs from GetLine, logs in,
 * reads prize odds, formats numbers and places bets. WebLoginMain must run first, because InputWeb
 * stores the bearer token on HttpHelper that later requests rely on, and DoRefreshToken renews it
 * on a timer kept in ExpireTime. GetPrize combines the user's rebate with GameInfo odds and caches
 * the result in PrizeStorage; GetMixPrize adds multi-tier prize strings for some plays. BetsMain
 * turns plans into bet objects using GetPlayMethodID and GetNumberList, fetches a verification
 * uid, then posts one combined request. VR lotteries switch to VRUrl, which GetData fills during
 * VRWebLoginMain, and the UpDown group hands prize and betting to CgHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IntelligentPlanning.Games;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebLog;
using System.Net;

namespace IntelligentPlanning
{
    /// <summary>
    /// Platform adapter that overrides PTBase hooks. Nearly every URL getter builds on GetLine, so
    /// changing the base line moves all endpoints together. The exceptions are the VR URLs, which
    /// use VRUrl instead.
    /// </summary>
    public class DDYL : PTBase
    {
        /// <summary>
        /// Maps login Result codes to hint texts. InputWeb uses ContainsKey to decide whether a
        /// Result is a known failure. Code 0 is absent, so success falls through to the token
        /// branch. Codes 5, 8 and 20 also have their own branches in InputWeb. When those branches
        /// don't apply, for example 8 for an app not in the Google list, or 5 without question
        /// data, the code lands here and is reported with this text.
        /// </summary>
        static readonly Dictionary<int, string> _errMsg = new Dictionary<int, string>()
        {
            {1,"帐号被封锁"},
            {2,"Token建立失败"},
            {3,"登入密码还是预设"},
            {4,"尝试错误多次IP限制"},
            {5,"异地登录校验"},
            {6,"帐号不存在或密码不正确"},
            {8,"google验证码错误"},
            {15,"帐号密码错误尝试多次"},
            {16,"过于简单密码"},
            {18,"缺少授权码"},
            {20,"错误的授权码"},
        };
        
        /// <summary>
        /// Encryption key from the account configuration that InputWeb hashes into AuthCode, after
        /// GetKey has had the chance to swap it. It is virtual so a derived platform can supply its
        /// own key source.
        /// </summary>
        protected virtual string Key => accountFunc.scAccountData.Configuration.EncryptKey;

        /// <summary>
        /// Next moment a token refresh is due. It starts at DateTime's default value, so the first
        /// DoRefreshToken call always tries to refresh. After each successful refresh it moves 2599
        /// seconds ahead.
        /// </summary>
        DateTime ExpireTime { get; set; }
        public override string GetLoginLine()
        {
            return GetLine() + "/Login";
        }

        public override string GetIndexLine()
        {
            return GetLine() + "/";
        }

        /// <summary>
        /// Used by InputWeb both as the POST target and as the referer when answering the
        /// different-IP security question.
        /// </summary>
        public override string GetVerifyQuestion()
        {
            return GetLine() + "/api/Token/VerifyQuestions";
        }
        
        protected virtual string UserInfoIndex { get; } = "1";
        
        /// <summary>
        /// Issue-info URL, keyed by the platform lottery ID from GetBetsLotteryID. For VR lotteries
        /// the GameInfo endpoint on the VR host is used instead.
        /// </summary>
        public override string GetIndexCode(ConfigurationStatus.LotteryType pType)
        {
            var url = $"{GetLine()}/api/Bet/IssueInfo/{GetBetsLotteryID(pType)}";
            if (this.CheckLotteryIsVR(pType))
            {
                // GetVRLoginLine returns VRUrl, which GetData sets from the VR redirect page. VR
                // URLs therefore only point at the right host after VRWebLoginMain has run for
                // that lottery.
                url = $"{GetVRLoginLine()}/v/api/Bet/GameInfo";
            }
            return url;
        }

        /// <summary>
        /// Wallet endpoint. GetAccountsMem POSTs to it and expects a bare number back. The lottery
        /// type does not affect the URL.
        /// </summary>
        public override string GetAccountsMemLine(ConfigurationStatus.LotteryType pType)
        {
            return GetLine() + "/api/Wallet/GetWalletAmount";
        }

        /// <summary>
        /// Bet confirmation endpoint. BetsMain resolves it from the first plan's type, so one
        /// request goes either to the main site or to the VR host, never to both.
        /// </summary>
        public override string GetBetsLine(ConfigurationStatus.LotteryType pType)
        {
            var url = $"{GetLine()}/api/Bet/Confirm";
            if (this.CheckLotteryIsVR(pType))
            {
                url = $"{GetVRLoginLine()}/v/api/Bet/Confirm";
            }
            return url;
        }

        /// <summary>
        /// Lottery page URL. GetPrize and BetsMain send it as the referer. For VR lotteries it is
        /// the VR root.
        /// </summary>
        public override string GetLotteryLine(ConfigurationStatus.LotteryType pType, bool pAll = false)
        {
            var url = $"{GetLine()}/Bet/{GetBetsLotteryID(pType)}";
            if (CheckLotteryIsVR(pType))
            {
                url = $"{GetVRLoginLine()}/";
            }
            return url;
        }

        /// <summary>
        /// Logging out is a plain GET of the login page. QuitPT discards the response.
        /// </summary>
        public override string GetQuitPTLine()
        {
            return GetLine() + "/Login";
        }
        
        /// <summary>
        /// Verification endpoint that BetsMain calls right before posting bets. The "uid" it
        /// returns becomes the BetGuid of the bet request.
        /// </summary>
        public string VerPTLine()
        {
            return this.GetLine() + "/api/Bet/GetBetVerification";
        }
        
        
        public override string GetVRLoginLine()
        {
            return VRUrl;
        }

        /// <summary>
        /// Uses the no-token helper and a 10-second timeout. The response is read into html and
        /// ignored, so a failed logout goes unnoticed.
        /// </summary>
        public override void QuitPT()
        {
            string url = GetQuitPTLine();
            string refer = GetIndexLine();
            string html = "";
            HttpHelper.GetResponseNoToken(ref html, url, "GET", string.Empty, refer, 10000);
        }

        /// <summary>
        /// A bet counts as successful when the raw response has the exact substring "Success":true
        /// (no spaces), or equals the literal success text. That literal is also the hint BetsMain
        /// sets when there is nothing to bet.
        /// </summary>
        public override bool CheckReturn(string pResponseText, bool pIsChange)
        {
            return pResponseText.Contains("\"Success\":true") ||
                   pResponseText == "投注成功";
        }

        /// <summary>
        /// Returns the raw response unchanged. BetsMain therefore shows the whole response body as
        /// its hint.
        /// </summary>
        public override string GetReturn(string pResponseText)
        {
            return pResponseText;
        }

        /// <summary>
        /// Any text containing the login word is treated as a lost session. GetPrize then logs in
        /// again and retries GameInfo, and BetsMain sets IsBreakConnect after a failed bet.
        /// </summary>
        public override bool CheckBreakConnect(string pHint)
        {
            return pHint.Contains("登录");
        }


        /// <summary>
        /// Picks a readable message from a response. For the UpDown group, a JSON response's
        /// "message" field is base64-decoded and returned at once. Otherwise a success check comes
        /// first, then ErrorMessage, then ErrorMessageCode. For example,
        /// {"ErrorMessageCode":12,"Success":false} has no ErrorMessage, so the result is "12",
        /// taken up to the next comma.
        /// </summary>
        public override string GetReturnString(string pResponseText)
        {
            var message = "";
            if (pResponseText.Contains("{") && accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.UpDown)
            {
                return DoBase64.DoDecodeBase64String(CommonMethod.GetMidString(pResponseText, "\"message\":\"", "\""));
            }

            if (CheckReturn(pResponseText, false))
            {
                message = "投注成功";
            }
            else
            {
                message = CommonMethod.GetMidString(pResponseText, "\"ErrorMessage\":\"", "\"");
                if (message == "")
                {
                    message = CommonMethod.GetMidString(pResponseText, "\"ErrorMessageCode\":", ",");
                }
            }
            return message;
        }

        /// <summary>
        /// Uses the shared name table, so every platform reports the same lottery names.
        /// </summary>
        public override string GetPTLotteryName(ConfigurationStatus.LotteryType pType)
        {
            return CommonMethod.GetPTLotteryName(pType);
        }

        /// <summary>
        /// Returns the prize text for a lottery and play, caching it per account, lottery type and
        /// play. It is either a single prize passed through base.GetPrize or a colon- or
        /// semicolon-separated multi-tier string from GetMixPrize. Any failure is logged and
        /// returns an empty string without caching, so the next call fetches again.
        /// </summary>
        public override string GetPrize(ConfigurationStatus.LotteryType pType, string playName)
        {
            // UpDown lotteries take their prize from CgHelper. That value bypasses PrizeStorage
            // and is fetched on every call.
            if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.UpDown)
            {
                this.Prize = CgHelper.GetCgPrize(this.GetBetsLotteryID(pType));
                return this.Prize;
            }
            // Cache key, e.g. "<PTID>_<LotteryType>_<playName>". Two plays of the same lottery are
            // cached separately, because their discounts and mix strings differ.
            var key = $"{accountFunc.scAccountData.PTID}_{pType}_{playName}";
            Dictionary<string, Award> bonusInfo = new Dictionary<string, Award>();
            string floorOdds = string.Empty;
            try
            {
                if (accountFunc.configurationStatus.Lottery.Group != ConfigurationStatus.LotteryGroup.UpDown)
                {
                    if (this.PrizeStorage.TryGetValue(key, out string price))
                    {
                        // A cached value containing ':' is a GetMixPrize string and is returned as
                        // is. A plain cached prize is put back into Prize and goes through
                        // base.GetPrize, the same as a fresh computation.
                        if (price.Contains(":"))
                        {
                            return price;
                        }
                        this.Prize = price;
                        return base.GetPrize(pType, playName);
                    }
                }
                

                // UserGameInfo supplies the user's return point (rebate) and the
                // IsNoDividendDirectAgent flag. Both feed the prize formula below.
                var url = $"{GetLine()}/api/Bet/UserGameInfo/{GetBetsLotteryID(pType)}";
                var refer = GetIndexLine();
                var html = "";
                HttpHelper.GetResponse(ref html, url, "POST", string.Empty, refer, 10000);
                if (html != "")
                {
                    // JObject.Parse throws on non-JSON text. The outer catch then logs it and
                    // returns an empty string.
                    var htmlJson = JObject.Parse(html);
                    IsNoDividendDirectAgent = htmlJson["IsNoDividendDirectAgent"]?.Value<bool>() ?? false;
                    this.Rebate = CommonMethod.GetMidString(html, "\"UserReturnPoint\":", ",");
                    double rebate = Convert.ToDouble(Rebate);
                    // Floor odds start at 1800. A non-empty BasePrize setting overrides that, then
                    // an entry in MaxRebateDic for this platform ID. GameInfo's FloorOdds, once
                    // read below, replaces whichever value is left.
                    floorOdds =  "1800";
                    
                    if (accountFunc.scAccountData.Configuration.BasePrize != "")
                    {
                        floorOdds = accountFunc.scAccountData.Configuration.BasePrize;
                    }

                    if (accountFunc.scAccountData.Configuration.MaxRebateDic.ContainsKey(accountFunc.ptBase.PTID))
                    {
                        floorOdds = accountFunc.scAccountData.Configuration.MaxRebateDic[accountFunc.ptBase.PTID];
                    }

                    string gameInfoUrl = $"{GetLine()}/api/Bet/GameInfo/{GetBetsLotteryID(pType)}";
                    string refUrl = GetLotteryLine(pType);
                    // Reuses html for the GameInfo response, with the lottery page as referer.
                    HttpHelper.GetResponse(ref html, gameInfoUrl, "GET", string.Empty, refUrl, 10000);
                    // An empty response or one containing the login word triggers AgainLoginMain
                    // and exactly one retry. The retried response is used without another check.
                    if (html == "" || CheckBreakConnect(html))
                    {
                        this.AgainLoginMain(pType, html);
                        HttpHelper.GetResponse(ref html, gameInfoUrl, "GET", string.Empty, refUrl, 10000);
                    }
                    try
                    {
                        // The play ID from GetPlayMethodID indexes BetTypeInfos, so a play the
                        // platform doesn't list fails here, and GetPrize ends with an empty
                        // string.
                        string pID = GetPlayMethodID(pType, playName);
                        var gameInfo = JsonConvert.DeserializeObject<GameInfo>(html);
                        floorOdds = gameInfo.FloorOdds.ToString();
                        var betTypeInfo = gameInfo.BetTypeInfos[pID];
                        if (betTypeInfo != null && betTypeInfo.State)
                        {
                            Award awardInfo = new Award();
                            // A bet type with one award uses it directly and leaves bonusInfo
                            // empty. With several awards, the one keyed by the play ID is
                            // preferred, otherwise the first. Only this multi-award case fills
                            // bonusInfo, which GetMixPrize uses for per-outcome 牛牛 prizes.
                            if (betTypeInfo.Awards?.Count == 1)
                            {
                                awardInfo = betTypeInfo.Awards.FirstOrDefault().Value;
                            }
                            else
                            {
                                if (betTypeInfo.Awards.TryGetValue(pID, out var value))
                                {
                                    awardInfo = value;
                                }
                                else
                                {
                                    awardInfo = betTypeInfo.Awards.FirstOrDefault().Value;
                                }

                                bonusInfo = betTypeInfo.Awards;
                            }

                            // The chosen award's discount is taken off the rebate, using
                            // PrizeDiscount2 for no-dividend direct agents. For example, a return
                            // point of 6.5 and a discount of 0.5 leave 6.
                            rebate -= this.IsNoDividendDirectAgent ? awardInfo.PrizeDiscount2 : awardInfo.PrizeDiscount;
                        }
                    }
                    catch (Exception) { throw; }

                    // Prize = floorOdds + rebate × 20. With FloorOdds 1900 and rebate 6 this gives
                    // 1900 + 120 = 2020.
                    this.Prize = (Convert.ToDouble(floorOdds) + rebate * 2 * 10).ToString();

                    // For the XYYL app flag, 2 more is subtracted, so 2020 becomes 2018.
                    if (AppInfo.Biaoshi.Equals("XYYL"))
                    {
                        this.Prize = (Convert.ToDouble(this.Prize) - 2).ToString();
                    }
                }
                else
                {
                    // An empty UserGameInfo response yields an empty prize and nothing is cached.
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                WebLogAgent.Error("获取奖金失败:" + ex.Message);
                return string.Empty;
            }

            // When a multi-tier string exists, it is cached and returned in place of the single
            // prize. Later calls then return it directly through the ':' check above.
            if (GetMixPrize(pType, playName, Prize, floorOdds, out string mixPrize, bonusInfo))
            {
                this.PrizeStorage.Add(key, mixPrize);
                return mixPrize;
            }

            // The single prize is cached before base.GetPrize converts it for the caller.
            this.PrizeStorage.Add(key, this.Prize);
            string basePrize = base.GetPrize(pType, playName);
            // 调试输出
            System.Console.WriteLine(string.Format("[DEBUG-XY] playName={0}, FloorOdds={1}, Rebate={2}, IsNoDividend={3}, Prize={4}, basePrize={5}",
                playName, floorOdds, Rebate, IsNoDividendDirectAgent, Prize, basePrize));
            return basePrize;
        }

        /// <summary>
        /// Builds a multi-tier prize string for plays that pay several rates. It returns true with
        /// mixPrize set, or false with mixPrize empty, and the caller then keeps the single prize.
        /// Only the GPSSC and GP3D groups produce anything here; every other group returns false.
        /// </summary>
        private bool GetMixPrize(ConfigurationStatus.LotteryType pType, string playName, string prize, string floorOdds, out string mixPrize, Dictionary<string, Award> bonusInfo = null)
        {
            mixPrize = string.Empty;
            if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GPSSC)
            {
                // Old-style 龙虎 plays (names without 新) get three parts: half the base prize twice,
                // then the platform prize divided by 200. For a base of 3.96 and a prize of 1990
                // the result is "1.98:1.98:9.95".
                if (playName.Contains("龙虎")&&!playName.Contains("新"))
                {
                    string prizeBase = base.GetPrize(pType, playName);
                    decimal prize1 = decimal.Parse(prize) / 100 / 2;
                    decimal prizeBase1 = decimal.Parse(prizeBase) / 2;
                    mixPrize = $"{prizeBase1}:{prizeBase1}:{prize1}";
                    return true;
                }
                else if (playName.Contains("混合组选")||playName.Contains("三组选包胆"))
                {
                    string prizeBase = base.GetPrize(pType, playName);
                    decimal prizeBase2 = decimal.Parse(prizeBase) / 2;
                    
                    mixPrize = $"{prizeBase}:{prizeBase2}";
                    return true;
                }
                else if (playName.StartsWith("棋牌牛牛"))
                {
                    mixPrize = prize;
                    // Maps each outcome label to its award ID. The IDs are looked up in bonusInfo,
                    // which holds the GameInfo awards of the bet type, to find a per-outcome
                    // discount.
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    switch (playName)
                    {
                        case "棋牌牛牛":
                            dic= new Dictionary<string,string>()
                            {
                                {"牛一","160"},
                                {"牛二","161"},
                                {"牛三","162"},
                                {"牛四","163"},
                                {"牛五","164"},
                                {"牛六","165"},
                                {"牛七","166"},
                                {"牛八","167"},
                                {"牛九","168"},
                                {"牛牛","159"},
                                {"没牛","169"},
                            };
                            break;
                        case "棋牌牛牛双面":
                            dic= new Dictionary<string,string>()
                            {
                                {"牛大","170"},
                                {"牛小","171"},
                                {"牛单","172"},
                                {"牛双","173"},
                                {"牛质","174"},
                                {"牛合","175"},
                            };
                            break;
                        case "棋牌牛牛梭哈":
                            dic= new Dictionary<string,string>()
                            {
                                {"五条","176"},
                                {"炸弹","177"},
                                {"葫芦","178"},
                                {"顺子","179"},
                                {"三条","180"},
                                {"两对","181"},
                                {"单对","182"},
                                {"散号","183"},
                            };
                            break;
                    }
                    var list = new List<string>();

                    // Recomputes the undiscounted prize from the floor odds and the raw Rebate
                    // text, because per-outcome discounts are applied one by one in the loop. A
                    // result of exactly 1990 is lowered by 2. For example, floor 1900 and rebate
                    // 4.5 give 1990, which becomes 1988.
                    var newPrize = Convert.ToDouble(floorOdds)+Convert.ToDouble(this.Rebate)*2*10;
                    if (newPrize.Equals(1990))
                        newPrize -= 2;
                    
                    if (!string.IsNullOrEmpty(prize))
                    {
                        var playPrize = prize;
                        foreach (var key in dic.Keys)
                        {
                            var prizeMix =string.Empty;
                            // Resets to the overall prize on every outcome, so one outcome's
                            // discounted value cannot carry into the next. Outcomes without a
                            // bonusInfo entry, which is all of them when the bet type had a single
                            // award, use this overall prize.
                            prize = playPrize;
                            if (bonusInfo.TryGetValue(dic[key], out var value))
                            {
                                // Per-outcome prize = newPrize − discount × 20. For example, 1988
                                // with a discount of 0.5 gives 1978.
                                prize = (newPrize - (this.IsNoDividendDirectAgent ? value.PrizeDiscount2 : value.PrizeDiscount)*2*10).ToString();
                            }
                        
                            switch (playName)
                            {
                                case "棋牌牛牛":
                                    switch (key)
                                    {
                                        case "牛一":
                                        case "牛三":
                                        case "牛五":
                                        case "牛七":
                                        case "牛九":
                                            // Each outcome divides its prize by a fixed
                                            // per-outcome divisor and then by 2. For example, 1978
                                            // for 牛一 gives 1978 / 63.75 / 2 ≈ 15.51, printed with
                                            // full decimal precision.
                                            prizeMix = (decimal.Parse(prize) / 63.75m / 2).ToString();
                                            break;
                                        case "牛二":
                                        case "牛四":
                                        case "牛六":
                                        case "牛八":
                                            prizeMix = (decimal.Parse(prize) / 65.05m / 2).ToString();
                                            break;
                                        case "牛牛":
                                            prizeMix = (decimal.Parse(prize) / 64.56m / 2).ToString();
                                            break;
                                        case "没牛":
                                            prizeMix = (decimal.Parse(prize) / 356.49m / 2).ToString();
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "棋牌牛牛双面":
                                    switch (key)
                                    {
                                        case "牛大":
                                            prizeMix = (decimal.Parse(prize)/322.16m/2).ToString();
                                            break;
                                        case "牛小":
                                            prizeMix = (decimal.Parse(prize)/321.35m/2).ToString();
                                            break;
                                        case "牛单":
                                            prizeMix = (decimal.Parse(prize)/318.75m/2).ToString();
                                            break;
                                        case "牛双":
                                            prizeMix = (decimal.Parse(prize)/324.76m/2).ToString();
                                            break;
                                        case "牛质":
                                            prizeMix = (decimal.Parse(prize)/320.05m/2).ToString();
                                            break;
                                        case "牛合":
                                            prizeMix = (decimal.Parse(prize)/323.46m/2).ToString();
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case "棋牌牛牛梭哈":
                                    switch (key)
                                    {
                                        case "五条":
                                            prizeMix = (decimal.Parse(prize)/0.10m/2).ToString();
                                            break;
                                        case "炸弹":
                                            prizeMix = (decimal.Parse(prize)/4.50m/2).ToString();
                                            break;
                                        case "葫芦":
                                            prizeMix = (decimal.Parse(prize)/9.00m/2).ToString();
                                            break;
                                        case "顺子":
                                            prizeMix = (decimal.Parse(prize)/12.00m/2).ToString();
                                            break;
                                        case "三条":
                                            prizeMix = (decimal.Parse(prize)/72.0m/2).ToString();
                                            break;
                                        case "两对":
                                            prizeMix = (decimal.Parse(prize)/108.00m/2).ToString();
                                            break;
                                        case "单对":
                                            prizeMix = (decimal.Parse(prize)/504.00m/2).ToString();
                                            break;
                                        case "散号":
                                            prizeMix = (decimal.Parse(prize)/290.40m/2).ToString();
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                            }

                            // Adds "label:value". A label that matches no case in the inner switch
                            // is still added, with an empty value.
                            list.Add(key+":"+prizeMix);
                        }
                        // Joins the outcomes with semicolons, e.g. "牛一:15.51…;牛二:…". The ':'
                        // inside makes GetPrize return the cached string directly next time.
                        mixPrize = string.Join(";", list);
                    }
                    return true;
                }
            }
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GP3D)
            {
                // The base prize is fetched for any 3D play, but only 和值 plays return a tier
                // string. All other 3D plays fall through to false.
                string prizeBase = base.GetPrize(pType, playName);
                if (playName.Contains("和值"))
                {
                    // Eight tiers, each the base prize divided by its own constant. For a base of
                    // 500, b1 ≈ 53.94 and b8 = 2.
                    var b1 = decimal.Parse(prizeBase) /9.2688735413m;
                    var b2 = decimal.Parse(prizeBase) /27.807945127m;
                    var b3 = decimal.Parse(prizeBase) /55.555555m;
                    var b4 = decimal.Parse(prizeBase) /92.596037m;
                    var b5 = decimal.Parse(prizeBase) /138.890826m;
                    var b6 = decimal.Parse(prizeBase) /194.376647m;
                    var b7 = decimal.Parse(prizeBase) /231.484711m;
                    var b8 = decimal.Parse(prizeBase) /250;
                    mixPrize = $"{b1}:{b2}:{b3}:{b4}:{b5}:{b6}:{b7}:{b8}";
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// POSTs to the wallet endpoint and parses the whole body as a number into BankBalance. Any
        /// failure, whether a network error or a non-numeric body, is swallowed and the previous
        /// balance is kept.
        /// </summary>
        public override void GetAccountsMem(ConfigurationStatus.LotteryType pType, ConfigurationStatus.SCAccountData pInfo)
        {
            try
            {
                var url = GetAccountsMemLine(pType);
                var refer = GetIndexLine();
                var html = "";
                HttpHelper.GetResponse(ref html, url, "POST", string.Empty, refer, 10000);
                accountFunc.scAccountData.BankBalance = Convert.ToDouble(html);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Login sequence: clear the VR flag, fetch auth cookies, then run the credential login in
        /// InputWeb. The first failing step ends it with false. Clearing IsLoginVR makes
        /// VRWebLoginMain log into VR again after every fresh login.
        /// </summary>
        public override bool WebLoginMain(string pID, string pW, ref string pHint)
        {
            this.IsLoginVR = false;
            if (!LoginWebAuth())
                return false;

            if (!InputWeb(pID, pW, ref pHint))
                return false;

            // Lotteries whose name contains 涨跌 also need an external game session. CreateOrLogin
            // is posted with the CG game code and game type "68", and its LoginUrl is then passed
            // to CgHelper.
            if (accountFunc.configurationStatus.Lottery.Name.Contains("涨跌"))
            {
                string html = string.Empty;
                DdCgLoginRequest cgLoginRequest = new DdCgLoginRequest
                {
                    gameCode = GetCgGameId(accountFunc.configurationStatus.Lottery.Type),
                    gameType = "68"
                };
                HttpHelper.SendRequest(ref html, GetLine() + "/api/ExternalGame/CreateOrLogin", "POST", JsonConvert.SerializeObject(cgLoginRequest), GetLine(), 10000);
                var cgLoginResponse = JsonConvert.DeserializeObject<DdCgLoginResponse>(html);
                if (cgLoginResponse.Success)
                {
                    CgHelper.DoCgLogin(cgLoginResponse.LoginUrl, false);
                }
                else
                {
                    // When the external game can't be opened, the whole login fails, even though
                    // the main platform login succeeded.
                    pHint = "CG游戏登入失败，请确认";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// GETs the auth page without a token and an empty referer, then copies the resulting
        /// cookies onto the host line with ConvertCookie. It returns true whatever the response, so
        /// WebLoginMain never stops here.
        /// </summary>
        public bool LoginWebAuth()
        {
            string reurl = "";
            string url = GetLine() + "/auth?url=%2F";
            string html = "";
            HttpHelper.GetResponseNoToken(ref html, url, "GET", string.Empty, reurl, 10000);
            HttpHelper.ConvertCookie(url, GetHostLine());
            return true;
        }
        
        /// <summary>
        /// Loads the login page with the token-carrying helper and reports whether a fixed marker
        /// text appears in it.
        /// </summary>
        public bool LoginWeb()
        {
            string reurl = "";
            string url = GetLoginLine();
            string html = "";
            HttpHelper.GetResponse(ref html, url, "GET", string.Empty, reurl, 10000);
            return html.Contains("鼎点");
        }

        /// <summary>
        /// Any URL containing "demo" switches to a fixed demo key; otherwise the given key is
        /// returned unchanged. InputWeb passes the token-login URL, so the configured line decides
        /// which key is used.
        /// </summary>
        public virtual string GetKey(string pUrl, string key)
        {
            if (pUrl.Contains("demo"))
            {
                key = "YOUR_DEMO_ENCRYPT_KEY";
            }
            return key;
        }

        /// <summary>
        /// Codes missing from _errMsg get a generic "unknown error code" text.
        /// </summary>
        public static string GetErrMsg(int code)
        {
            return _errMsg.TryGetValue(code, out var value) ? value : "未知错误代码";
        }
        
        /// <summary>
        /// 输入账号、密码
        /// </summary>
        /// <param name="pID">账号</param>
        /// <param name="pW">密码</param>
        /// <param name="pHint"></param>
        /// <returns></returns>
        public bool InputWeb(string pID, string pW, ref string pHint)
        {
            bool result = false;
            try
            {
                // The login page is the referer for the login request and for the captcha requests
                // that follow it.
                var refererUrl = GetLoginLine();
                var url = GetLine() + "/api/Token/Login";
                string html = "";
                var key = GetKey(url, Key);
                // AuthCode is the MD5 of the lower-cased login ID, the password as typed, and the
                // key, concatenated. For example, ID "User1", password "p" and key "k" hash the
                // text "user1pk".
                var authCode = CommonMethod.MD5($"{pID.ToLower()}{pW}{key}");
                var formData = JsonConvert.SerializeObject(new { LoginId = pID, Password = pW, AuthCode = authCode });

                HttpHelper.SendRequest(ref html, url, "POST", formData, refererUrl, 10000,pID:pID);
                var loginResult = JsonConvert.DeserializeObject<DdLoginResult>(html);
                // A missing or unparsable body, or one without a "Result" field, is treated as no
                // answer from the platform.
                if (loginResult == null || !html.Contains("\"Result\""))
                {
                    pHint = "平台无回应,请稍后再试";
                    return false;
                }

                // 判断是否需要回答问题
                if (loginResult.Result == 5 && loginResult.DifferentIP != null && loginResult.AuthQuestions != null)
                {
                    // Builds the prompt from the previous and current IP and the last login time.
                    // Only the first question is shown, and its type is sent back with the answer
                    // and the AuthToken to VerifyQuestions.
                    var ip = loginResult.DifferentIP.IP;
                    var date = loginResult.DifferentIP.Date.ToString("yyyy/MM/dd HH:mm:ss");
                    var currentIp = loginResult.DifferentIP.CurrentIP;
                    var question = loginResult.AuthQuestions[0].AuthQuestionStr;
                    var questionType = loginResult.AuthQuestions[0].AuthQuestion;

                    string answer = CommonMethod.ShowInputBoxString(question, "", "异地校验:上次登录IP地址 (" + ip + ") 登录时间 (" + date + ") 与当前IP地址(" + currentIp + ")不相同");
                    AuthRequest authRequest = new AuthRequest(loginResult.AuthToken, answer, questionType);
                    HttpHelper.SendRequest(ref html, GetVerifyQuestion(), "POST", JsonConvert.SerializeObject(authRequest), GetVerifyQuestion(),pID:pID);
                    // The reply is parsed twice, as a login result and as a validation error.
                    loginResult = JsonConvert.DeserializeObject<DdLoginResult>(html);

                    var verificationErrorResult = JsonConvert.DeserializeObject<ValidationErrorResponse>(html);
                    
                    // The check fails when the validation reply lists errors, or when it has no
                    // error list and the new Result is a known error code. A Result of 0 passes.
                    // The later captcha, Google and success checks then run on this new result.
                    if (verificationErrorResult.Errors != null && verificationErrorResult.Errors.Count>0 ||verificationErrorResult.Errors == null && _errMsg.ContainsKey(loginResult.Result))
                    {
                        pHint = "异地校验失败";
                        return false;
                    }
                }

                // 判断是否需要验证码
                if (loginResult.Result == 20)
                {
                    // Captcha flow: the platform creates a captcha, and its image is shown with
                    // the data-URI prefix removed.
                    var verificationCodeUrl = GetLine()+"/api/GraphicsCaptcha/Create";
                    HttpHelper.SendRequest(ref html, verificationCodeUrl, "POST", string.Empty, refererUrl, 10000,pID:pID);

                    //验证码存储的令牌
                    var captchaData = JsonConvert.DeserializeObject<DdCaptchaData>(html);

                    var verificationCode = CommonMethod.ShowInputBoxString("请输入验证码", "", "", false, captchaData.ImageBase64Str.Replace("data:image/png;base64,", string.Empty));
                    // The retry login carries the captcha Data, image and typed code in place of
                    // AuthCode. Its result replaces loginResult for the checks that follow.
                    DdLoginInput loginInput = new DdLoginInput
                    {
                        LoginId = pID,
                        Password = pW,
                        GraphicsCaptcha = new DdLoginGraphicsCaptcha()
                        {
                            Data = captchaData.Data,
                            ImageBase64 = captchaData.ImageBase64Str,
                            Code = verificationCode
                        }
                    };
                    HttpHelper.SendRequest(ref html, url, "POST", JsonConvert.SerializeObject(loginInput), refererUrl, 10000,pID:pID);

                    loginResult = JsonConvert.DeserializeObject<DdLoginResult>(html);
                }


                // 判断是否需要google验证
                if (loginResult.Result == 8 && accountFunc.PTList_NeedGoogleAuth.Contains(AppInfo.Biaoshi))
                {
                    var text = CommonMethod.ShowInputBoxString("请输入谷歌验证码", "", "");
                    var loginAuth = new
                    {
                        AuthToken = loginResult.AuthToken,
                        GooglePassword = text
                    };
                    var googleStat = HttpHelper.SendRequest(ref html, GetLine() + "/api/Token/GoogleAuth", "POST", JsonConvert.SerializeObject(loginAuth),
                        refererUrl, 10000, pID: pID);
                    var googleLoginResult = JsonConvert.DeserializeObject<DdLoginResult>(html);
                    if (googleStat == HttpStatusCode.OK && googleLoginResult.Result == 0)
                    {
                        result = true;

                        HttpHelper.BetsTokenKey = "Authorization";
                        HttpHelper.BetsTokenValue = $"Bearer {CommonMethod.GetMidString(html, "\"access_token\":\"", "\"")}";
                    }
                    else
                    {
                        pHint = "谷歌验证失败";
                    }
                }

                // 验证登录信息
                else if (loginResult.Result == 6)
                {
                    pHint = "账号或者密码错误";
                    result = false;
                }
                else if (_errMsg.ContainsKey(loginResult.Result))
                {
                    pHint = GetErrMsg(loginResult.Result);
                    result = false;
                }
                else
                {
                    // Result 0 is the only success path outside the Google branch. An unknown
                    // non-zero code that is not in the table gives a hint of the raw text after
                    // "Result": up to the next '}'; for example, {"Result":99} shows "99".
                    if (loginResult.Result == 0)
                    {
                        result = true;
                        HttpHelper.BetsTokenKey = "Authorization";
                        
                        HttpHelper.BetsTokenValue = $"Bearer {CommonMethod.GetMidString(html, "\"access_token\":\"", "\"")}";
                    }
                    else
                    {
                        pHint = CommonMethod.GetMidString(html, "\"Result\":", "}");
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs whatever hint was set before the exception, then the exception, and
                // replaces the hint with a generic system-error text. result remains false unless
                // a success branch had already set it.
                WebLogAgent.Error(pHint);
                WebLogAgent.Error(ex.ToString());
                pHint = "系统异常(exception)";
            }

            return result;
        }

        /// <summary>
        /// Refreshes the bearer token at most once per 2599 seconds. Until a refresh succeeds,
        /// ExpireTime stays in the past, so every call tries again. Exceptions are swallowed.
        /// </summary>
        public override void DoRefreshToken()
        {
            if (DateTime.Now < ExpireTime)
                return;
            try
            {
                string url = $"{GetLine()}/api/Token/Refresh";
                string html = string.Empty;
                HttpHelper.SendRequest(ref html, url, "GET", string.Empty,GetIndexLine());
                // Only a response carrying an access_token replaces the stored Bearer value and
                // pushes the expiry forward. Any other response leaves the old token in place.
                if (html.Contains("\"access_token\":\""))
                {
                    HttpHelper.BetsTokenKey = "Authorization";
                    HttpHelper.BetsTokenValue = $"Bearer {CommonMethod.GetMidString(html, "\"access_token\":\"", "\"")}";
                    ExpireTime = DateTime.Now.AddSeconds(2599);
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Runs the VR login only for VR lotteries that are not yet marked logged in. Non-VR
        /// lotteries return true at once. Order matters: GetData sets VRUrl, cookies are copied to
        /// the VR host, and only then is the VR login page fetched. IsLoginVR stays set until
        /// WebLoginMain clears it.
        /// </summary>
        public override bool VRWebLoginMain(ConfigurationStatus.LotteryType pType)
        {
            if (this.CheckLotteryIsVR(pType) && this.IsLoginVR == false)
            {
                string vrData = "";
                if (!(this.GetData(pType, ref vrData)))
                {
                    return false;
                }
                
                var cookie = HttpHelper.GetHttpHelperCookieString(GetUrlLine());
                HttpHelper.SaveCookies(cookie,GetVRHostLine());
                if (!this.VRLoginVR(pType, vrData))
                {
                    return false;
                }
                this.IsLoginVR = true;
            }
            return true;
        }
        
        /// <summary>
        /// Reads the VR redirect page and returns whether it contains "url=". pVRData gets
        /// everything after "url=" up to the next quote; VRUrl gets the part before "/Account". For
        /// example, url=X/Account/Y" gives pVRData "X/Account/Y" and VRUrl "X".
        /// </summary>
        public bool GetData(ConfigurationStatus.LotteryType pType, ref string pVRData)
        {
            string refer = GetIndexLine();

            string url = $"{GetLine()}/Home/VR?id={this.GetBetsLotteryID(pType)}";
            string html = "";
            HttpHelper.GetResponse(ref html, url, "GET", string.Empty, refer, accountFunc.requestTimeout);
            if (html.Contains("url="))
            {
                pVRData = CommonMethod.GetMidString(html, "url=", "\"");
                VRUrl = CommonMethod.GetMidString(html, "url=", "/Account");
            }

            return html.Contains("url=");
        }
        
        /// <summary>
        /// Follows the VR login URL with an empty referer. The login counts as done when the page
        /// contains "VR GAMING".
        /// </summary>
        public bool VRLoginVR(ConfigurationStatus.LotteryType pType, string pVRData)
        {
            string refer = "";

            string html = "";
            HttpHelper.GetResponse(ref html, pVRData, "GET", string.Empty, refer, accountFunc.requestTimeout);
            return html.Contains("VR GAMING");
        }

        /// <summary>
        /// Places every plan's bets in one request. UpDown lotteries go to CgHelper instead, using
        /// the Prize that GetPrize last stored, so GetPrize must have run first.
        /// </summary>
        public override bool BetsMain(List<ConfigurationStatus.SCPlan> planList, ref string pHint)
        {
            if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.UpDown)
            {
                return CgHelper.Bet(GetBetsLotteryID(accountFunc.configurationStatus.Lottery.Type), Prize, planList, ref pHint);
            }
            var bets = new List<object>();
            try
            {
                // The bet URL comes from the first plan even if that plan is skipped below. An
                // empty plan list throws here; the catch then logs it and returns false.
                var firstPlan = planList[0];
                var betsUrl = GetBetsLine(firstPlan.Type);
                var html = "";
                ConfigurationStatus.LotteryType lotteryType = ConfigurationStatus.LotteryType.A65FC;
                string lotteryCode = string.Empty;
                string expect = string.Empty;
                foreach (var plan in planList)
                {
                    // Plans marked IsMNBets add no bets and do not update the lottery code or
                    // issue. Those come from the last plan that was not skipped.
                    if (plan.IsMNBets) continue;
                    var plays = plan.PlayNumberDic;
                    foreach (var playKey in plays.Keys)
                    {
                        var numbers = plays[playKey];
                        foreach (var numberKey in numbers.Keys)
                        {
                            // Number groups that DataStop rejects are left out. Every other group
                            // becomes one bet object.
                            if (!plan.DataStop(numberKey))
                            {
                                var numberList = plan.GetPTNumberList(numbers[numberKey]);
                                // Positions are converted to 1-based text by GetRXWZString. The 3D
                                // group always sends "3,4,5" instead.
                                var rx = GetRXWZString(plan.RXWZ);
                                if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GP3D)
                                {
                                    rx = "3,4,5";
                                }

                                // One bet entry: the play ID from GetPlayMethodID, numbers
                                // formatted by GetNumberList, the plan's Money as Unit and
                                // AutoTimes for this number key as Multiple. ReturnRate is always
                                // 0 and IsCompressed always false.
                                var formData = new
                                {
                                    BetTypeCode = GetPlayMethodID(plan.Type, plan.Play),
                                    Number = GetNumberList(numberList, plan.Play),
                                    IsCompressed = false,
                                    Position = rx,
                                    Unit = plan.Money,
                                    Multiple = plan.AutoTimes(numberKey),
                                    ReturnRate = 0
                                };

                                bets.Add(formData);
                            }
                        }
                    }

                    lotteryType = plan.Type;
                    lotteryCode = GetBetsLotteryID(plan.Type);
                    expect = plan.CurrentExpect;
                }

                // When every plan was skipped or stopped, no request is sent and the call reports
                // success with the success text.
                if (bets.Count == 0)
                {
                    pHint = "投注成功";
                    return true;
                }


                // The verification call must come first, because its "uid" value is sent as
                // BetGuid. The lottery page serves as the referer.
                HttpHelper.SendRequest(ref html, VerPTLine(), "POST", "", GetLotteryLine(lotteryType, true), accountFunc.requestTimeout);

                var appUserId = CommonMethod.GetMidString(html, "uid\":\"", "\"");

                // The request carries a new Guid on every call, the lottery ID and issue of the
                // last non-skipped plan, and all bet entries together.
                var betData = new
                {
                    LotteryGameID = lotteryCode,
                    SerialNumber = expect,
                    IsLoginByWeChat = false,
                    Guid = Guid.NewGuid().ToString(),
                    BetGuid = appUserId,
                    BetMode = "0",
                    Bets = bets
                };

                HttpHelper.SendRequest(ref html, betsUrl, "POST", JsonConvert.SerializeObject(betData), betsUrl, accountFunc.betsTimeout, "UTF-8", true, "", true); 

                var flag = CheckReturn(html, true);
                pHint = GetReturn(html);
                // A failed bet whose response contains the login word marks the connection as
                // broken, so the caller can log in again.
                if (!flag && CheckBreakConnect(html))
                {
                    accountFunc.ptBase.IsBreakConnect = true;
                }

                return flag;
            }
            catch (Exception ex)
            {
                // Logs the bets built so far together with the stack trace, and returns false.
                WebLogAgent.Error("投注报错:" + JsonConvert.SerializeObject(bets) + " " + ex.StackTrace);
                LogFunction.WriteLog(ex.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Wraps a single plan in a list, so both overloads share the same request building.
        /// </summary>
        public override bool BetsMain(ConfigurationStatus.SCPlan plan, ref string pHint)
        {
            List<ConfigurationStatus.SCPlan> planList = new List<ConfigurationStatus.SCPlan> {plan};
            return BetsMain(planList, ref pHint);
        }

        /// <summary>
        /// Formats a play's numbers the way the platform expects for each lottery group. Play names
        /// that no branch handles, including 11选5 plays that are neither RXWZ nor range/single,
        /// return an empty string.
        /// </summary>
        public override string GetNumberList(List<string> pNumberList, string playName,
            List<int> pRXWZ = null)
        {
            string numberList = "";
            //时时彩
            if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GPSSC)
            {
                // Range and single plays are converted with a comma separator, then '*'
                // placeholders are stripped, so empty positions keep only their commas.
                if (CommonMethod.IsContainRangeOrSingle(playName))
                {
                    List<string> list2 = new List<string>();
                    for (int i = 0; i < pNumberList.Count; i++)
                    {
                        string s = pNumberList[i];
                        list2.Add(s);
                    }

                    numberList = CommonMethod.ConvertListStringToString(list2, ",");
                    numberList = numberList.Replace("*", "");
                }
                else
                {
                    if (playName.Contains("不定位") || playName.Contains("一帆风顺") || playName.Contains("好事成双")) //不定位
                    {
                        numberList = CommonMethod.ConvertListStringToString(pNumberList);
                    }
                    else
                    {
                        // 组选6, 24 and 120 numbers are joined with no separator, e.g.
                        // ["1","2","3","4"] becomes "1234".
                        if (playName.EndsWith("组选6") || playName.EndsWith("组选24") || playName.EndsWith("组选120")) //前后四组选24 单式 
                        {
                            numberList = string.Join("", pNumberList.ToArray());
                        }
                        else
                        {
                            if (playName.EndsWith("组选4") || playName.EndsWith("组选12") || playName.EndsWith("组选60"))
                            {
                                // 组选4, 12 and 60 are joined with commas, e.g. ["1","2"] becomes
                                // "1,2".
                                numberList = string.Join(",", pNumberList.ToArray());
                            }
                            else
                            {
                                // Only the first entry is used, with '-' turned into ','. For
                                // example, "大-小" becomes "大,小".
                                if (playName.Contains("二大小单双"))
                                {
                                    numberList = pNumberList.FirstOrDefault() ?? "";
                                    numberList = numberList.Replace("-", ",");
                                }
                                else if (playName.Contains("棋牌牛牛"))
                                {
                                    // Chinese numerals in the first entry become digits and 没
                                    // becomes 无. For example, "牛七" becomes "牛7" and "没牛" becomes
                                    // "无牛".
                                    numberList = ((pNumberList.FirstOrDefault() ?? "").Replace("一", "1").Replace("二", "2").Replace("三", "3").Replace("四", "4").Replace("五", "5").Replace("六", "6").Replace("七", "7").Replace("八", "8").Replace("九", "9").Replace("没", "无"));
                                }
                                else
                                {
                                    if (!playName.Contains("定位胆")) //复式
                                    {
                                        // Comma-separated in every case except a group-type play
                                        // whose name has 复式 and is not an RXWZ play, which uses
                                        // the converter's default separator.
                                        numberList = CommonMethod.IsRXWZType(playName) ? (CommonMethod.ConvertListStringToString(pNumberList, ",")) : (!CommonMethod.IsGroupType(playName) ? (CommonMethod.ConvertListStringToString(pNumberList, ",")) : (!playName.Contains("复式") ? (CommonMethod.ConvertListStringToString(pNumberList, ",")) : (CommonMethod.ConvertListStringToString(pNumberList))));
                                    }
                                    else
                                    {
                                        // 定位胆: the play name's fourth character is looked up in
                                        // the position dictionary to get a slot from 0 to 4. The
                                        // numbers go into that slot, and the other four '*' slots
                                        // become empty once the stars are stripped.
                                        var config = accountFunc.GetPositionDictionary()[playName[3].ToString()];
                                        List<string> list2 = new List<string>();
                                        for (int i = 0; i < 5; i++)
                                        {
                                            string s = "*";
                                            if (i == config)
                                            {
                                                s = CommonMethod.ConvertListStringToString(pNumberList);
                                            }
                                            list2.Add(s);
                                        }

                                        numberList = CommonMethod.ConvertListStringToString(list2, ",");
                                        numberList = numberList.Replace("*", "");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //11选5
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GP11X5)
            {
                // 11选5: RXWZ plays are comma-separated and range/single plays are space-separated.
                if (CommonMethod.IsRXWZType(playName))
                {
                    numberList = (CommonMethod.ConvertListStringToString(pNumberList, ","));
                }
                else if (CommonMethod.IsContainRangeOrSingle(playName))
                {
                    numberList = (CommonMethod.ConvertListStringToString(pNumberList, " "));
                }
            }
            //PK10
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GPPK10)
            {
                if (CommonMethod.IsRXWZType(playName))
                {
                    numberList = (CommonMethod.ConvertListStringToString(pNumberList, ","));
                }
                else if (CommonMethod.IsContainRangeOrSingle(playName))
                {
                    numberList = (CommonMethod.ConvertListStringToString(pNumberList, ",")).Replace("*", "");
                }
                else if (CommonMethod.IsCompoundType(playName))
                {
                    numberList = (CommonMethod.ConvertListStringToString(pNumberList, ","));
                }
                else
                {
                    // Position plays: 冠军 is slot 0, 亚军 slot 1, and other names use
                    // GetNumByPlayName − 1. Within the chosen slot the numbers are
                    // space-separated.
                    int num = -1;
                    if (playName.Contains("冠军")) num = 0;
                    else if (playName.Contains("亚军")) num = 1;
                    else num = CommonMethod.GetNumByPlayName(playName) - 1;

                    List<string> list2 = new List<string>();
                    // 猜冠军猜冠军 builds a single slot; other plays build ten slots, whose empty ones
                    // leave bare commas after the stars are stripped.
                    var length = playName == "猜冠军猜冠军" ? 1 : 10;
                    for (int i = 0; i < length; i++)
                    {
                        string s = "*";
                        if (i == num)
                        {
                            s = CommonMethod.ConvertListStringToString(pNumberList, " ");
                        }

                        list2.Add(s);
                    }

                    numberList = (CommonMethod.ConvertListStringToString(list2, ","));
                    numberList = numberList.Replace("*", "");
                }
            }
            //PK6
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.PK6)
            {
                if (CommonMethod.IsRXWZType(playName))
                {
                    numberList = (CommonMethod.ConvertListStringToString(pNumberList, ","));
                }
                else if (playName.Contains("复式") || playName.Equals("定位胆定位胆"))
                {
                    numberList = (CommonMethod.ConvertListStringToString(pNumberList, ","));
                    numberList = numberList.Replace("*", "");
                }
                else if (playName.Contains("龙虎"))
                {
                    // 龙虎 sends only the first entry.
                    numberList = pNumberList.FirstOrDefault();
                }
                else if (playName.Contains("大小单双"))
                {
                    // Six comma-separated positions, with the first entry placed at the named
                    // rank. For example, 亚军 with "大" gives ",大,,,,". A name matching none of the
                    // ranks leaves the result empty.
                    if (playName.Contains("冠军"))
                    {
                        numberList = pNumberList.FirstOrDefault() + ",,,,,";
                    }
                    else if (playName.Contains("亚军"))
                    {
                        numberList = "," + pNumberList.FirstOrDefault() + ",,,,";
                    }
                    else if (playName.Contains("第三名"))
                    {
                        numberList = ",," + pNumberList.FirstOrDefault() + ",,,";
                    }
                    else if (playName.Contains("第四名"))
                    {
                        numberList = ",,," + pNumberList.FirstOrDefault() + ",,";
                    }
                    else if (playName.Contains("第五名"))
                    {
                        numberList = ",,,," + pNumberList.FirstOrDefault() + ",";
                    }
                    else if (playName.Contains("第六名"))
                    {
                        numberList = ",,,,," + pNumberList.FirstOrDefault();
                    }
                }
                else
                {
                    int num = -1;
                    if (playName.Contains("冠军")) num = 0;
                    else if (playName.Contains("亚军")) num = 1;
                    else num = CommonMethod.GetNumByPlayName(playName) - 1;

                    List<string> list2 = new List<string>();
                    // Same slot layout as PK10, but with six positions.
                    var length = playName == "猜冠军猜冠军" ? 1 : 6;
                    for (int i = 0; i < length; i++)
                    {
                        string s = "*";
                        if (i == num)
                        {
                            s = CommonMethod.ConvertListStringToString(pNumberList, " ");
                        }

                        list2.Add(s);
                    }

                    numberList = (CommonMethod.ConvertListStringToString(list2, ","));
                    numberList = numberList.Replace("*", "");
                }
            }
            //3D
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GP3D)
            {
                if (playName.Contains("三不同号") || playName.Contains("二不同号") || playName.Contains("二同号单选"))
                {
                    // The entries are joined without a separator, then '-' becomes ','. For
                    // example, ["1-2-3"] becomes "1,2,3".
                    numberList = (string.Join("", pNumberList.ToArray()) ?? "");
                    numberList = numberList.Replace("-", ",");
                }
                else if (playName.Contains("三连号通选"))
                {
                    // 三连号通选 sends its own name as the number whenever the first entry is
                    // non-empty, and an empty string otherwise.
                    if ((pNumberList.FirstOrDefault() ?? "").Length > 0)
                    {
                        numberList = "三连号通选";
                    }
                }
                else
                {
                    // All other 3D plays are comma-joined, e.g. ["3","4"] becomes "3,4".
                    numberList = (string.Join(",", pNumberList.ToArray()) ?? "");
                }
            }

            return numberList;
        }

        /// <summary>
        /// Shifts 0-based positions to 1-based before ConvertArray formats them, e.g. [0,2,4]
        /// becomes [1,3,5]. A null list gives an empty string.
        /// </summary>
        public override string GetRXWZString(List<int> pRXWZ)
        {
            string numberString = "";
            if (pRXWZ != null)
            {
                List<int> plList = new List<int>();
                for (int i = 0; i < pRXWZ.Count; i++)
                {
                    plList.Add(pRXWZ[i] + 1);
                }

                numberString = CommonMethod.ConvertArray(plList.ToArray()) ?? "";
            }

            return numberString;
        }

        // 根据投注类型 和 玩法 获取玩法ID
        public override string GetPlayMethodID(ConfigurationStatus.LotteryType pType,
            string playName)
        {
            // Returns an empty string for any play name not listed for the current group. That
            // empty ID then goes into GetPrize's BetTypeInfos lookup and into the bet request as
            // it is.
            string PLID = "";
            //玩法ID
            //时时彩
            if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GPSSC)
            {
                switch (playName)
                {
                    #region 时时彩玩法

                    case "前三直选单式":
                        PLID = "6";
                        break;
                    case "前三直选复式":
                        PLID = "5";
                        break;
                    case "前三组三复式":
                        PLID = "54";
                        break;
                    case "前三组三单式":
                        PLID = "55";
                        break;
                    case "前三组六复式":
                        PLID = "56";
                        break;
                    case "前三组六单式":
                        PLID = "57";
                        break;
                    case "前三混合组选":
                        PLID = "66";
                        break;
                    case "后三直选单式":
                        PLID = "10";
                        break;
                    case "后三直选复式":
                        PLID = "9";
                        break;
                    case "后三组三复式":
                        PLID = "62";
                        break;
                    case "后三组三单式":
                        PLID = "63";
                        break;
                    case "后三组六复式":
                        PLID = "64";
                        break;
                    case "后三组六单式":
                        PLID = "65";
                        break;
                    case "后三混合组选":
                        PLID = "68";
                        break;
                    case "中三直选单式":
                        PLID = "8";
                        break;
                    case "中三直选复式":
                        PLID = "7";
                        break;
                    case "中三组三复式":
                        PLID = "58";
                        break;
                    case "中三组三单式":
                        PLID = "59";
                        break;
                    case "中三组六复式":
                        PLID = "60";
                        break;
                    case "中三组六单式":
                        PLID = "61";
                        break;
                    case "中三混合组选":
                        PLID = "67";
                        break;
                    case "前二直选单式":
                        PLID = "12";
                        break;
                    case "前二直选复式":
                        PLID = "11";
                        break;
                    case "前二组选单式":
                        PLID = "51";
                        break;
                    case "前二组选复式":
                        PLID = "50";
                        break;
                    case "后二直选单式":
                        PLID = "14";
                        break;
                    case "后二直选复式":
                        PLID = "13";
                        break;
                    case "后二组选单式":
                        PLID = "53";
                        break;
                    case "后二组选复式":
                        PLID = "52";
                        break;
                    case "后四直选单式":
                        PLID = "4";
                        break;
                    case "后四直选复式":
                        PLID = "3";
                        break;
                    case "五星直选单式":
                        PLID = "2";
                        break;
                    case "五星直选复式":
                        PLID = "1";
                        break;
                    case "五星组选120":
                        PLID = "40";
                        break;
                    case "任三直选单式":
                        PLID = "18";
                        break;
                    case "任三直选复式":
                        PLID = "17";
                        break;
                    case "任三组三单式":
                        PLID = "125";
                        break;
                    case "任三组三复式":
                        PLID = "124";
                        break;
                    case "任三组六单式":
                        PLID = "127";
                        break;
                    case "任三组六复式":
                        PLID = "126";
                        break;
                    case "任三混合组选":
                        PLID = "128";
                        break;
                    case "任二直选单式":
                        PLID = "20";
                        break;
                    case "任二直选复式":
                        PLID = "19";
                        break;
                    case "任二组选单式":
                        PLID = "132";
                        break;
                    case "任二组选复式":
                        PLID = "131";
                        break;
                    case "任四直选单式":
                        PLID = "16";
                        break;
                    case "任四直选复式":
                        PLID = "15";
                        break;
                    case "不定位前四一码":
                        PLID = "104";
                        break;
                    case "不定位前四二码":
                        PLID = "105";
                        break;
                    case "不定位后四一码":
                        PLID = "106";
                        break;
                    case "不定位后四二码":
                        PLID = "107";
                        break;
                    case "不定位前三一码":
                        PLID = "108";
                        break;
                    case "不定位前三二码":
                        PLID = "109";
                        break;
                    case "不定位中三一码":
                        PLID = "147";
                        break;
                    case "不定位中三二码":
                        PLID = "148";
                        break;
                    case "不定位后三一码":
                        PLID = "110";
                        break;
                    case "不定位后三二码":
                        PLID = "111";
                        break;
                    case "不定位五星一码":
                        PLID = "101";
                        break;
                    case "不定位五星二码":
                        PLID = "102";
                        break;
                    case "不定位五星三码":
                        PLID = "103";
                        break;
                    case "前三组选包胆":
                        PLID = "80";
                        break;
                    case "中三组选包胆":
                        PLID = "81";
                        break;
                    case "后三组选包胆":
                        PLID = "82";
                        break;
                    case "前二组选包胆":
                        PLID = "83";
                        break;
                    case "后二组选包胆":
                        PLID = "84";
                        break;
                    case "任二直选和值":
                        PLID = "133";
                        break;
                    case "任三直选和值":
                        PLID = "129";
                        break;
                    case "任二组选和值":
                        PLID = "134";
                        break;
                    case "任三组选和值":
                        PLID = "130";
                        break;
                    case "趣味一帆风顺":
                        PLID = "116";
                        break;
                    case "趣味好事成双":
                        PLID = "117";
                        break;

                    case "大小单双前二大小单双":
                        PLID = "114";
                        break;
                    case "大小单双后二大小单双":
                        PLID = "115";
                        break;

                    case "前四直选单式":
                        PLID = "269";
                        break;
                    case "前四直选复式":
                        PLID = "268";
                        break;
                    case "前四组选24":
                        PLID = "372";
                        break;
                    case "前四组选4":
                        PLID = "375";
                        break;
                    case "前四组选6":
                        PLID = "374";
                        break;
                    case "前四组选12":
                        PLID = "373";
                        break;
                    case "后四组选4":
                        PLID = "49";
                        break;
                    case "后四组选6":
                        PLID = "48";
                        break;
                    case "后四组选12":
                        PLID = "47";
                        break;
                    case "后四组选24":
                        PLID = "46";
                        break;
                    case "任四组选4":
                        PLID = "123";
                        break;
                    case "任四组选6":
                        PLID = "122";
                        break;
                    case "任四组选12":
                        PLID = "121";
                        break;
                    case "任四组选24":
                        PLID = "120";
                        break;
                    case "五星组选60":
                        PLID = "41";
                        break;
                    // 159, 170 and 176 also appear as award IDs in GetMixPrize's outcome maps, so
                    // the play ID and its awards come from the same bet type.
                    case "棋牌牛牛":
                        PLID = "159";
                        break;
                    // 棋牌斗牛大小单双 and 棋牌牛牛双面 share ID 170.
                    case "棋牌斗牛大小单双":
                        PLID = "170";
                        break;
                    case "棋牌牛牛梭哈":
                        PLID = "176";
                        break;
                    case "棋牌牛牛双面":
                        PLID = "170";
                        break;
                    #endregion
                    default:
                        // Any name containing 定位胆 that no case above matched maps to 21, whatever
                        // the position.
                        if (playName.Contains("定位胆"))
                        {
                            PLID = "21";
                        }
                        else if (playName.Contains("龙虎"))
                        {
                            // VR lotteries have only the old 龙虎 pairs, so 新龙虎 names get no ID
                            // there. Non-VR lotteries have both sets, under different IDs.
                            if (CheckLotteryIsVR(pType))
                            {
                                switch (playName)
                                {
                                    case "龙虎万千": PLID = "184"; break;
                                    case "龙虎万百": PLID = "185"; break;
                                    case "龙虎万十": PLID = "186"; break;
                                    case "龙虎万个": PLID = "187"; break;
                                    case "龙虎千百": PLID = "188"; break;
                                    case "龙虎千十": PLID = "189"; break;
                                    case "龙虎千个": PLID = "190"; break;
                                    case "龙虎百十": PLID = "191"; break;
                                    case "龙虎百个": PLID = "192"; break;
                                    case "龙虎十个": PLID = "193"; break;
                                }
                            }
                            else
                            {
                                switch (playName)
                                {
                                    case "新龙虎万千": PLID = "306"; break;
                                    case "新龙虎万百": PLID = "307"; break;
                                    case "新龙虎万十": PLID = "308"; break;
                                    case "新龙虎万个": PLID = "309"; break;
                                    case "新龙虎千百": PLID = "310"; break;
                                    case "新龙虎千十": PLID = "311"; break;
                                    case "新龙虎千个": PLID = "312"; break;
                                    case "新龙虎百十": PLID = "313"; break;
                                    case "新龙虎百个": PLID = "314"; break;
                                    case "新龙虎十个": PLID = "315"; break;
                                    case "龙虎万千": PLID = "149"; break;
                                    case "龙虎万百": PLID = "150"; break;
                                    case "龙虎万十": PLID = "151"; break;
                                    case "龙虎万个": PLID = "152"; break;
                                    case "龙虎千百": PLID = "153"; break;
                                    case "龙虎千十": PLID = "154"; break;
                                    case "龙虎千个": PLID = "155"; break;
                                    case "龙虎百十": PLID = "156"; break;
                                    case "龙虎百个": PLID = "157"; break;
                                    case "龙虎十个": PLID = "158"; break;
                                }
                            }
                        }

                        break;
                }
            }
            //11选5
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GP11X5)
            {
                switch (playName)
                {
                    case "前三直选单式":
                        PLID = "1002";
                        break;
                    case "前二直选单式":
                        PLID = "1008";
                        break;
                    case "任选复式一中一":
                        PLID = "1037";
                        break;
                    case "任选复式二中二":
                        PLID = "1039";
                        break;
                    case "任选复式三中三":
                        PLID = "1041";
                        break;
                    case "任选复式四中四":
                        PLID = "1043";
                        break;
                    case "任选复式五中五":
                        PLID = "1045";
                        break;
                    case "任选单式一中一":
                        PLID = "1038";
                        break;
                    case "任选单式二中二":
                        PLID = "1040";
                        break;
                    case "任选单式三中三":
                        PLID = "1042";
                        break;
                    case "任选单式四中四":
                        PLID = "1044";
                        break;
                    case "任选单式五中五":
                        PLID = "1046";
                        break;
                }
            }
            //PK10
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GPPK10)
            {
                switch (playName)
                {
                    case "猜前三单式":
                        PLID = "3002";
                        break;
                    case "猜前三复式":
                        PLID = "3001";
                        break;
                    case "猜前三和值":
                        PLID = "3028";
                        break;
                    case "猜前二单式":
                        PLID = "3004";
                        break;
                    case "猜前二复式":
                        PLID = "3003";
                        break;
                    case "猜前二和值":
                        PLID = "3023";
                        break;
                    case "猜前四单式":
                        PLID = "3010";
                        break;
                    case "猜前四复式":
                        PLID = "3009";
                        break;
                    case "猜前五单式":
                        PLID = "3012";
                        break;
                    case "猜前五复式":
                        PLID = "3011";
                        break;
                    case "猜冠军猜冠军":
                        PLID = "3005";
                        break;

                    default:
                        // PK10 position plays share one ID, 3007. The position itself is carried
                        // by GetNumberList's slot layout.
                        if (playName.Contains("定位胆"))
                        {
                            PLID = "3007";
                        }

                        break;
                }
            }
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.UpDown)
            {
                // Every UpDown play maps to ID 1.
                PLID = "1";
            }
            //PK6
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.PK6)
            {
                // Checks run in order, and 单式 variants return their ID at once. A 龙虎 name without
                // one of the three "vs" pairs gets no ID.
                if (playName.Contains("定位胆"))
                {
                    PLID = "15009";
                }
                else if (playName.Contains("猜冠亚"))
                {
                    if (playName.Contains("单式"))
                        return "15002";
                    PLID = "15001";
                }
                else if (playName.Contains("猜前三"))
                {
                    if (playName.Contains("单式"))
                        return "15004";
                    PLID = "15003";
                }
                else if (playName.Contains("猜前四"))
                {
                    if (playName.Contains("单式"))
                        return "15006";
                    PLID = "15005";
                }
                else if (playName.Contains("猜前五"))
                {
                    if (playName.Contains("单式"))
                        return "15008";
                    PLID = "15007";
                }
                else if (playName.Contains("大小单双"))
                {
                    PLID = "15010";
                }
                else if (playName.Contains("龙虎") && playName.Contains("1vs6"))
                {
                    PLID = "15011";
                }
                else if (playName.Contains("龙虎") && playName.Contains("2vs5"))
                {
                    PLID = "15012";
                }
                else if (playName.Contains("龙虎") && playName.Contains("3vs4"))
                {
                    PLID = "15013";
                }
            }

            //3D
            else if (accountFunc.configurationStatus.Lottery.Group == ConfigurationStatus.LotteryGroup.GP3D)
            {
                switch (playName)
                {
                    case "和值和值":
                        PLID = "4010";
                        break;
                    case "和值大小单双":
                        PLID = "4018";
                        break;
                    case "三同号通选三同号通选":
                        PLID = "4001";
                        break;
                    case "三同号单选三同号单选":
                        PLID = "4002";
                        break;
                    case "三不同号标准":
                        PLID = "4003";
                        break;
                    case "三不同号胆拖":
                        PLID = "4004";
                        break;
                    case "三连号通选三连号通选":
                        PLID = "4005";
                        break;
                    case "二同号复选二同号复选":
                        PLID = "4006";
                        break;
                    case "二同号单选复式":
                        PLID = "4007";
                        break;
                    case "二不同号标准":
                        PLID = "4008";
                        break;
                    case "二不同号胆拖":
                        PLID = "4009";
                        break;
                }
            }
            return PLID;
        }

        /// <summary>
        /// Looks up the platform's lottery ID by the enum's name in the configured mapping. A
        /// failed TryGetValue overwrites the out variable with its default, so an unmapped type
        /// returns that default rather than the initial empty string.
        /// </summary>
        public override string GetBetsLotteryID(ConfigurationStatus.LotteryType pType)
        {
            // 从彩种配置中获取真实ID
            var lotteryID = string.Empty;
            if (this.accountFunc.scAccountData.Configuration.LotteryPlatformMapping.TryGetValue(pType.ToString(), out lotteryID))
            {
                return lotteryID;
            }

            return lotteryID;
        }

        /// <summary>
        /// Maps four lottery types to the CG game codes that WebLoginMain sends to CreateOrLogin.
        /// Any other type gets an empty code.
        /// </summary>
        static string GetCgGameId(ConfigurationStatus.LotteryType type)
        {
            switch (type)
            {
                case ConfigurationStatus.LotteryType.BABTLINE1FC:
                    return "bakline1fc";
                case ConfigurationStatus.LotteryType.BAETHLINE1FC:
                    return "baethkline1fc";
                case ConfigurationStatus.LotteryType.BABTLINE5FC:
                    return "bakline5fc";
                case ConfigurationStatus.LotteryType.BAETHLINE5FC:
                    return "baethkline5fc";
                default:
                    return "";
            }
        }
    }
}
