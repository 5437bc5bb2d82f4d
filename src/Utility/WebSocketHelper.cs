/*
 * Connects a websocket to the results feed and turns each lottery broadcast into draw numbers for
 * every game it names. Start builds the host from the given line, clears the shown next draw,
 * attaches the handlers and connects. OnMessage matches each frame's type and its non-null log
 * objects to game keys. For each match it stores the next draw in the shared expectDic through the
 * locked AddOrUpdate, and keeps the current draw and winning numbers in maps local to that frame.
 * If the game selected in FrmMain is among the matches, a background worker writes its result and
 * next draw, and a second worker always saves expectDic to v6.txt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using IntelligentPlanning;
using Models.V6YL;
using Newtonsoft.Json;
using WebSocketSharp;

namespace Utility
{
    /// <summary>
    /// All members are static, so one socket and one draw cache serve the whole process, and each
    /// Start call replaces the socket in ws.
    /// </summary>
    public class WebSocketHelper
    {
        /// <summary>
        /// The OnError and IsConnected code reads this field, not the socket that raised the event,
        /// so they always act on the socket made by the latest Start call.
        /// </summary>
        public static WebSocket ws = null;
        // 重試相關的常量
        private static readonly int retryInterval = 3000; // 3秒
        /// <summary>
        /// Used only by the OnError reconnect loop; the two message workers have their own limit of
        /// 100 attempts.
        /// </summary>
        private static readonly int maxRetries = 20; // 最大重試次數
        /// <summary>
        /// Maps a game key, the LotteryType name as text, to the latest next draw number from the
        /// feed. Entries are added or overwritten but never removed, so the map holds every game
        /// seen since the program started and is written whole to v6.txt after each lottery frame.
        /// </summary>
        private static Dictionary<string, string> expectDic = new Dictionary<string, string>();
        /// <summary>
        /// The one lock for expectDic, taken by AddOrUpdate, TryGetValue and the v6.txt save so that
        /// the message handler and other callers never change or read the map at the same time.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Last write wins and a key is kept once: AddOrUpdate("X", "101") then AddOrUpdate("X",
        /// "102") leaves one entry X = "102".
        /// </summary>
        public static void AddOrUpdate(string key, string value)
        {
            lock (_lock)  // 使用线程锁确保线程安全
            {
                if (expectDic.ContainsKey(key))
                {
                    expectDic[key] = value;
                }
                else
                {
                    expectDic.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Returns false and sets value to null when no frame has named that game yet, so callers
        /// must check the result before using value.
        /// </summary>
        public static bool TryGetValue(string key, out string value)
        {
            lock (_lock)  // 同样使用线程锁确保线程安全
            {
                return expectDic.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// line is a host name split on dots, and only its first label is replaced, so the rest of
        /// the host is kept. Calling Start again closes an open socket and builds a new one with
        /// fresh handlers.
        /// </summary>
        public static void Start(string line)
        {
            // Both next-draw values are cleared first, so nothing acts on the old connection's
            // draw before a new broadcast sets them again.
            FrmMain.ptBase.Expect = string.Empty;
            CommFunc.NextExpect = string.Empty;
            // Only an open socket is closed here; one that is still connecting or already closed
            // is not closed and is just replaced below.
            if (ws != null && ws.ReadyState == WebSocketState.Open)
            {
                ws.Close();
            }
            var array = line.Split('.');
            // The first label is chosen in order, and a later rule overrides an earlier one. A
            // line with dev keeps hash-game-v8-ws, any other line gets ws, and a line that names
            // wind-api-v8-01 gets that label. So "a.dev.c" becomes "hash-game-v8-ws.dev.c" and
            // "a.b.c" becomes "ws.b.c".
            array[0] = "hash-game-v8-ws";
            if (!line.Contains("dev"))
            {
                array[0] = "ws";
            }
            if (line.Contains("wind-api-v8-01"))
            {
                array[0] = "wind-api-v8-01";
            }
            var domain = String.Join(".", array);

            // For this one app identity the derived host is discarded and a fixed host is used
            // instead, whatever line was passed.
            if (AppInfo.Biaoshi == "VALVOLIA")
            {
                domain = "ws.feed-host.example";
            }

            // The token goes into the query string as it is, without escaping, so
            // HttpHelper.BetsToken must hold its value before Start is called.
            var wsUrl = "wss://" + domain + "/?token=" + HttpHelper.BetsToken;

            // A new socket on every call. All handlers are attached below before Connect, so even
            // the first frame after the handshake reaches OnMessage.
            ws = new WebSocket(wsUrl);


            // 设置 TLS 配置
            ws.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls
                                                      | System.Security.Authentication.SslProtocols.Tls11
                                                      | System.Security.Authentication.SslProtocols.Tls12;

            // Runs once per received frame. Each frame fills its own local lists and maps, so
            // draws from different frames never mix. Only expectDic and the file written from it
            // carry state across frames.
            ws.OnMessage += (sender, e) =>
            {
                // The frame must deserialize to V6WebSocketMessage with message and type set; the
                // next line reads both without checking for null.
                var message = JsonConvert.DeserializeObject<V6WebSocketMessage>(e.Data);
                // Frames whose type lacks "lottery" end here. The later groups test exact type
                // strings that all contain it, except the lottery_log05 group near the end, which
                // tests only the log objects.
                if (!message.message.type.Contains("lottery")) return;
                
                
                // Game keys matched by this frame. After all groups run, this list decides whether
                // the selected game's result is written.
                List<string> lotteryTypeList = new List<string>();
                // Current draw number per game key, read by the result worker through
                // FormatExpect.
                Dictionary<string, string> periods = new Dictionary<string, string>();
                // Next draw per game key. It repeats what AddOrUpdate stores, but stays tied to
                // this frame for the worker, which never reads expectDic.
                Dictionary<string, string> next_periods = new Dictionary<string, string>();
                // Winning numbers per game key in the form the result line uses. The K3 and
                // five-number fields have their commas removed, while the PK10, 11x5 and TW fields
                // are kept as sent.
                Dictionary<string, string> codeDoc = new Dictionary<string, string>();
                
                
                #region Lottery TRXHF3D || TRX1F3D || TRX3F3D || TRX5F3D
                // One broadcast can carry several log objects, and each non-null one adds its own
                // game key with the same last_k3_num. For example, a frame with lottery_log033 and
                // lottery_log503 adds TRXHF3D and TRX5F3D, both with code "123" from "1,2,3".
                if (message.message.type.Equals("lottery_v2_broadcast") &&
                    message.message.last_k3_num != null)
                {
                    if (message.message.lottery_log033 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRXHF3D.ToString();
                        lotteryTypeList.Add(key);
                        // AddOrUpdate comes before the local maps, so expectDic already has the
                        // new next draw when v6.txt is written, whether or not the game is
                        // selected.
                        AddOrUpdate(key, message.message.lottery_log033.next_periods);
                        periods[key] = message.message.lottery_log033.periods;
                        next_periods[key] = message.message.lottery_log033.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }

                    if (message.message.lottery_log103 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRX1F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.lottery_log103.next_periods);
                        periods[key] = message.message.lottery_log103.periods;
                        next_periods[key] = message.message.lottery_log103.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }

                    if (message.message.lottery_log303 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRX3F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.lottery_log303.next_periods);
                        periods[key] = message.message.lottery_log303.periods;
                        next_periods[key] = message.message.lottery_log303.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }

                    if (message.message.lottery_log503 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRX5F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.lottery_log503.next_periods);
                        periods[key] = message.message.lottery_log503.periods;
                        next_periods[key] = message.message.lottery_log503.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }
                }
                #endregion

                #region Lottery TRXPK10
                // lottery_log033 is read here too when last_pk10_num is set. A frame with both the
                // K3 and the PK10 numbers therefore fills TRXHF3D and TRXPK10 from the same draw
                // numbers.
                if (message.message.type.Equals("lottery_v2_broadcast") &&
                    message.message.last_pk10_num != null)
                {
                    if (message.message.lottery_log033 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRXPK10.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.lottery_log033.next_periods);
                        periods[key] = message.message.lottery_log033.periods;
                        next_periods[key] = message.message.lottery_log033.next_periods;
                        // PK10 numbers are stored as sent, with no comma removal.
                        codeDoc[key] = message.message.last_pk10_num;
                    }
                }
                #endregion

                #region Lottery TWSSC
                // The null-conditional Length skips the group without throwing when last_tw5_num
                // is null or empty, and only tw_lottery_v2_broadcast frames pass.
                if (message.message.last_tw5_num?.Length > 0 &&
                    message.message.type.Equals("tw_lottery_v2_broadcast"))
                {
                    if (message.message.tw_lottery_log != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TWSSC.ToString();
                        lotteryTypeList.Add(key);
                        // tw_lottery_log is the only log object read for this type, so a TW frame
                        // adds at most this one key.
                        AddOrUpdate(key, message.message.tw_lottery_log.next_periods);
                        periods[key] = message.message.tw_lottery_log.periods;
                        next_periods[key] = message.message.tw_lottery_log.next_periods;
                        codeDoc[key] = message.message.last_tw5_num;
                    }
                }                
                #endregion

                #region Lottery TRX11X5 || TRX3F11X5 || TRX5F11X5
                // Same pattern, keyed on last11_5_num. Only the 103, 303 and 503 log objects are
                // read here; lottery_log033 plays no part in this family.
                if (message.message.type.Equals("lottery_v2_broadcast") &&
                    message.message.last11_5_num != null)
                {
                    if (message.message.lottery_log103 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRX11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.lottery_log103.next_periods);
                        periods[key] = message.message.lottery_log103.periods;
                        next_periods[key] = message.message.lottery_log103.next_periods;
                        // The 11x5 numbers keep whatever separators the feed sent.
                        codeDoc[key] = message.message.last11_5_num;
                    }

                    if (message.message.lottery_log303 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRX3F11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.lottery_log303.next_periods);
                        periods[key] = message.message.lottery_log303.periods;
                        next_periods[key] = message.message.lottery_log303.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }

                    if (message.message.lottery_log503 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.TRX5F11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.lottery_log503.next_periods);
                        periods[key] = message.message.lottery_log503.periods;
                        next_periods[key] = message.message.lottery_log503.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }
                }
                #endregion

                #region Lottery NEWETHLFFC
                // Frames of type eth_lottery_v2_broadcast go through the groups below, each picked
                // by which numbers field is set and then by which eth log object is present.
                // eth_lottery_log01 feeds a different key in every eth group.
                if (message.message.type.Equals("eth_lottery_v2_broadcast") &&
                    message.message.last10_6_num != null)
                {
                    if (message.message.eth_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.NEWETHLFFC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log01.next_periods);
                        periods[key] = message.message.eth_lottery_log01.periods;
                        next_periods[key] = message.message.eth_lottery_log01.next_periods;
                        // Commas are removed, so a value like "1,2,3,4,5,6" is stored as "123456".
                        codeDoc[key] = message.message.last10_6_num.Replace(",", string.Empty);
                    }
                }
                #endregion

                #region Lottery ETHLHFC || ETHL1FC || ETHL3FC || ETHL5FC
                // eth_lottery_log, which has no number suffix, is read only in this group, and
                // only when last5_num is set.
                if (message.message.type.Equals("eth_lottery_v2_broadcast") &&
                    message.message.last5_num != null)
                {
                    if (message.message.eth_lottery_log != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHLHFC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log.next_periods);
                        periods[key] = message.message.eth_lottery_log.periods;
                        next_periods[key] = message.message.eth_lottery_log.next_periods;
                        codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                    }

                    if (message.message.eth_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL1FC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log01.next_periods);
                        periods[key] = message.message.eth_lottery_log01.periods;
                        next_periods[key] = message.message.eth_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                    }

                    if (message.message.eth_lottery_log03 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL3FC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log03.next_periods);
                        periods[key] = message.message.eth_lottery_log03.periods;
                        next_periods[key] = message.message.eth_lottery_log03.next_periods;
                        codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                    }

                    if (message.message.eth_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL5FC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log05.next_periods);
                        periods[key] = message.message.eth_lottery_log05.periods;
                        next_periods[key] = message.message.eth_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                    }
                }
                #endregion

                #region Lottery ETHL11X5 || ETHL3F11X5 || ETHL5F11X5
                // A frame that sets both last5_num and last11_5_num lets eth_lottery_log01 fill
                // ETHL1FC and ETHL11X5 together, each with its own code.
                if (message.message.type.Equals("eth_lottery_v2_broadcast") &&
                    message.message.last11_5_num != null)
                {
                    if (message.message.eth_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log01.next_periods);
                        periods[key] = message.message.eth_lottery_log01.periods;
                        next_periods[key] = message.message.eth_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }

                    if (message.message.eth_lottery_log03 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL3F11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log03.next_periods);
                        periods[key] = message.message.eth_lottery_log03.periods;
                        next_periods[key] = message.message.eth_lottery_log03.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }

                    if (message.message.eth_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL5F11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log05.next_periods);
                        periods[key] = message.message.eth_lottery_log05.periods;
                        next_periods[key] = message.message.eth_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }
                }
                #endregion

                #region Lottery ETHLHFPK10 || V8ETHL5FPK10
                // Only the 01 and 05 eth log objects are read for PK10 games; eth_lottery_log03 is
                // not checked here.
                if (message.message.type.Equals("eth_lottery_v2_broadcast") &&
                    message.message.last_pk10_num != null)
                {
                    if (message.message.eth_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHLHFPK10.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log01.next_periods);
                        periods[key] = message.message.eth_lottery_log01.periods;
                        next_periods[key] = message.message.eth_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last_pk10_num;
                    }

                    if (message.message.eth_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.V8ETHL5FPK10.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log05.next_periods);
                        periods[key] = message.message.eth_lottery_log05.periods;
                        next_periods[key] = message.message.eth_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last_pk10_num;
                    }
                }
                #endregion

                #region Lottery ETHLFF3D || ETHL3F3D || ETHL5F3D
                // The K3 numbers lose their commas here just as in the lottery_v2_broadcast K3
                // group.
                if (message.message.type.Equals("eth_lottery_v2_broadcast") &&
                    message.message.last_k3_num != null)
                {
                    if (message.message.eth_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHLFF3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log01.next_periods);
                        periods[key] = message.message.eth_lottery_log01.periods;
                        next_periods[key] = message.message.eth_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }

                    if (message.message.eth_lottery_log03 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL3F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log03.next_periods);
                        periods[key] = message.message.eth_lottery_log03.periods;
                        next_periods[key] = message.message.eth_lottery_log03.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }

                    if (message.message.eth_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.ETHL5F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.eth_lottery_log05.next_periods);
                        periods[key] = message.message.eth_lottery_log05.periods;
                        next_periods[key] = message.message.eth_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }
                }
                #endregion
                
                #region Lottery BAL1FC || V8BAL3FC || V8BAL5FC
                // The bsc groups follow the eth ones: the same numbers fields, with
                // bsc_lottery_log01, 03 and 05 choosing the game key.
                if (message.message.type.Equals("bsc_lottery_v2_broadcast") &&
                    message.message.last5_num != null)
                {
                    if (message.message.bsc_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BAL1FC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log01.next_periods);
                        periods[key] = message.message.bsc_lottery_log01.periods;
                        next_periods[key] = message.message.bsc_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                    }

                    if (message.message.bsc_lottery_log03 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.V8BAL3FC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log03.next_periods);
                        periods[key] = message.message.bsc_lottery_log03.periods;
                        next_periods[key] = message.message.bsc_lottery_log03.next_periods;
                        codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                    }

                    if (message.message.bsc_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.V8BAL5FC.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log05.next_periods);
                        periods[key] = message.message.bsc_lottery_log05.periods;
                        next_periods[key] = message.message.bsc_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                    }
                }
                #endregion
                
                #region Lottery BA11X5 || BAL3F11X5 || BAL5F11X5
                // 11x5 numbers here are also stored as sent.
                if (message.message.type.Equals("bsc_lottery_v2_broadcast") &&
                    message.message.last11_5_num != null)
                {
                    if (message.message.bsc_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BA11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log01.next_periods);
                        periods[key] = message.message.bsc_lottery_log01.periods;
                        next_periods[key] = message.message.bsc_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }

                    if (message.message.bsc_lottery_log03 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BAL3F11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log03.next_periods);
                        periods[key] = message.message.bsc_lottery_log03.periods;
                        next_periods[key] = message.message.bsc_lottery_log03.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }

                    if (message.message.bsc_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BAL5F11X5.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log05.next_periods);
                        periods[key] = message.message.bsc_lottery_log05.periods;
                        next_periods[key] = message.message.bsc_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last11_5_num;
                    }
                }
                #endregion

                #region Lottery BAPK10 || BA5FPK10
                // As in the eth PK10 group, only the 01 and 05 log objects are read, so
                // bsc_lottery_log03 is not checked.
                if (message.message.type.Equals("bsc_lottery_v2_broadcast") &&
                    message.message.last_pk10_num != null)
                {
                    if (message.message.bsc_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BAPK10.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log01.next_periods);
                        periods[key] = message.message.bsc_lottery_log01.periods;
                        next_periods[key] = message.message.bsc_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last_pk10_num;
                    }

                    if (message.message.bsc_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BA5FPK10.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log05.next_periods);
                        periods[key] = message.message.bsc_lottery_log05.periods;
                        next_periods[key] = message.message.bsc_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last_pk10_num;
                    }
                }
                #endregion
                
                #region Lottery BAL1F3D || BAL3F3D || BAL5F3D
                // The last bsc group. Its three keys get last_k3_num without commas.
                if (message.message.type.Equals("bsc_lottery_v2_broadcast") &&
                    message.message.last_k3_num != null)
                {
                    if (message.message.bsc_lottery_log01 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BAL1F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log01.next_periods);
                        periods[key] = message.message.bsc_lottery_log01.periods;
                        next_periods[key] = message.message.bsc_lottery_log01.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }

                    if (message.message.bsc_lottery_log03 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BAL3F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log03.next_periods);
                        periods[key] = message.message.bsc_lottery_log03.periods;
                        next_periods[key] = message.message.bsc_lottery_log03.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }

                    if (message.message.bsc_lottery_log05 != null)
                    {
                        string key = ConfigurationStatus.LotteryType.BAL5F3D.ToString();
                        lotteryTypeList.Add(key);
                        AddOrUpdate(key, message.message.bsc_lottery_log05.next_periods);
                        periods[key] = message.message.bsc_lottery_log05.periods;
                        next_periods[key] = message.message.bsc_lottery_log05.next_periods;
                        codeDoc[key] = message.message.last_k3_num.Replace(",", string.Empty);
                    }
                }
                #endregion
                
                #region Lottery V6HASHFFC || V6HASH3FC || V6HASH5FC
                // These frames carry periods and next_periods on the message itself instead of in
                // a log object, and the exact type picks the key. No key is added to
                // lotteryTypeList and no code is stored, so only expectDic and the two local draw
                // maps change. The result worker is therefore not started for these games.
                if (!string.IsNullOrEmpty(message.message.next_periods))
                {
                    string key = string.Empty;
                    switch (message.message.type)
                    {
                        case "lottery1_wsds":
                            key = ConfigurationStatus.LotteryType.V6HASHFFC.ToString();
                            break;
                        case "lottery3_wsds":
                            key = ConfigurationStatus.LotteryType.V6HASH3FC.ToString();
                            break;
                        case "lottery5_wsds":
                            key = ConfigurationStatus.LotteryType.V6HASH5FC.ToString();
                            break;
                    }

                    AddOrUpdate(key, message.message.next_periods);
                    periods[key] = message.message.periods;
                    next_periods[key] = message.message.next_periods;
                }
                #endregion
                
                #region Lottery V6HASHHFC || V6TRXHFC || V6TRXFFC || V6TRX3FC || V6TRX5FC
                // This group checks no message type, so any frame that passed the earlier
                // "lottery" filter and carries last5_num and these log objects reaches it. The 033,
                // 103, 303 and 503 objects are also read by the lottery_v2_broadcast groups, so one
                // frame can fill those keys and these V6 keys together. Every code here comes from
                // last5_num with commas removed.
                if (message.message.last5_num != null && message.message.lottery_log05 != null)
                {
                    string key = ConfigurationStatus.LotteryType.V6HASHHFC.ToString();
                    lotteryTypeList.Add(key);
                    AddOrUpdate(key, message.message.lottery_log05.next_periods);
                    periods[key] = message.message.lottery_log05.periods;
                    next_periods[key] = message.message.lottery_log05.next_periods;
                    codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                }

                if (message.message.last5_num != null && message.message.lottery_log033 != null)
                {
                    string key = ConfigurationStatus.LotteryType.V6TRXHFC.ToString();
                    lotteryTypeList.Add(key);
                    AddOrUpdate(key, message.message.lottery_log033.next_periods);
                    periods[key] = message.message.lottery_log033.periods;
                    next_periods[key] = message.message.lottery_log033.next_periods;
                    codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                }

                if (message.message.last5_num != null && message.message.lottery_log103 != null)
                {
                    string key = ConfigurationStatus.LotteryType.V6TRXFFC.ToString();
                    lotteryTypeList.Add(key);
                    AddOrUpdate(key, message.message.lottery_log103.next_periods);
                    periods[key] = message.message.lottery_log103.periods;
                    next_periods[key] = message.message.lottery_log103.next_periods;
                    codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                }

                if (message.message.last5_num != null && message.message.lottery_log303 != null)
                {
                    string key = ConfigurationStatus.LotteryType.V6TRX3FC.ToString();
                    lotteryTypeList.Add(key);
                    AddOrUpdate(key, message.message.lottery_log303.next_periods);
                    periods[key] = message.message.lottery_log303.periods;
                    next_periods[key] = message.message.lottery_log303.next_periods;
                    codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                }

                if (message.message.last5_num != null && message.message.lottery_log503 != null)
                {
                    string key = ConfigurationStatus.LotteryType.V6TRX5FC.ToString();
                    lotteryTypeList.Add(key);
                    AddOrUpdate(key, message.message.lottery_log503.next_periods);
                    periods[key] = message.message.lottery_log503.periods;
                    next_periods[key] = message.message.lottery_log503.next_periods;
                    codeDoc[key] = message.message.last5_num.Replace(",", string.Empty);
                }

                #endregion
                
                // Only the game selected in FrmMain has its result written, and any other matched
                // game changes just the caches. The work runs on a BackgroundWorker, so the
                // handler returns without waiting for its retries.
                if (lotteryTypeList.Contains(FrmMain.configurationStatus.Lottery.Type.ToString()))
                {
                    //寫入 開獎期號跟開獎結果
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += (obj, args) =>
                    {
                        // Up to 100 checks 500 ms apart, about 50 seconds in all. The branch where
                        // the draw is already known and a failed lookup both count an attempt.
                        int maxAttempts = 100;
                        int attempt = 0;
                        while (attempt < maxAttempts)
                        {
                            try
                            {
                                // The selected type is read again from FrmMain on each lookup, not
                                // captured once when the worker started.
                                var expect = V6Helper.FormatExpect(periods[FrmMain.configurationStatus.Lottery.Type.ToString()]);
                                // A result is written only when openDatas has no entry for this
                                // draw. If the draw is already there, the loop sleeps and checks
                                // again until the attempt limit is reached.
                                if (!FrmMain.openDatas.Any(t => t.Expect.Equals(expect)))
                                {
                                    // The result line is the formatted draw, a tab, then the
                                    // winning code, e.g. expect + "\t" + "123".
                                    var openCode = expect + "\t" + codeDoc[FrmMain.configurationStatus.Lottery.Type.ToString()];
                                    var nextExpect = V6Helper.FormatExpect(next_periods[FrmMain.configurationStatus.Lottery.Type.ToString()]);
                                    // The next draw is set on ptBase and copied to
                                    // CommFunc.NextExpect before SetOpenCode runs, so code
                                    // reacting to the new result already sees the next draw in
                                    // both places.
                                    FrmMain.ptBase.Expect = nextExpect;
                                    CommFunc.NextExpect = FrmMain.ptBase.Expect;
                                    FrmMain.betHost.web365api.SetOpenCode(openCode);
                                    // Returning ends the worker after one write, so each frame
                                    // gives at most one result line for the selected game.
                                    return;
                                }
                                else
                                {
                                    attempt++;
                                    Thread.Sleep(500);
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine("expect 寫入失敗");
                                attempt++;
                                Thread.Sleep(500);
                            }
                        }
                    };
                    backgroundWorker.RunWorkerAsync();
                }
                
                //寫入期號快取
                BackgroundWorker backgroundWorkerSaveExpect = new BackgroundWorker();
                // Runs after every frame that passed the type filter, whether or not the selected
                // game matched. It saves the next draws of all games seen so far as one JSON
                // object mapping game key to draw number.
                backgroundWorkerSaveExpect.DoWork += (obj, args) =>
                {
                    int maxAttempts = 100;
                    int attempt = 0;
                    while (attempt < maxAttempts)
                    {
                        try
                        {
                            // Each write replaces the whole file with the current contents of
                            // expectDic, so the file always reflects the latest frame that was
                            // saved. The lock keeps the next frame's AddOrUpdate out while it is read.
                            lock (_lock)
                            {
                                CommFunc.WriteAllText("v6.txt", JsonConvert.SerializeObject(expectDic));
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            // A failed write is retried up to 100 times, 500 ms apart, and the
                            // worker then ends quietly without saving.
                            attempt++;
                            Thread.Sleep(500);
                        }
                    }
                };
                backgroundWorkerSaveExpect.RunWorkerAsync();
                
            };

                
            // On an error the handler calls Connect on ws again until it is alive or maxRetries
            // tries have passed. Each failed or unsuccessful try waits retryInterval, so 20 tries
            // at 3 s come to about a minute. The waiting happens inside the handler itself.
            ws.OnError += (sender, e) =>
            {
                int retries = 0;
                // The loop is skipped at once when ws already reports alive, so an error on a
                // working connection does not reconnect.
                while (retries < maxRetries && (ws == null || !ws.IsAlive))
                {

                    try
                    {
                        Console.WriteLine($"Attempting to connect, attempt {retries + 1}/{maxRetries}...");
                        ws.Connect();

                        // break skips the counter and the sleep, so a successful connect ends the
                        // handler at once.
                        if (ws.IsAlive)
                        {
                            Console.WriteLine("WebSocket connected successfully.");
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Connection attempt failed: " + ex.Message);
                    }

                    retries++;
                    Thread.Sleep(retryInterval);
                }

            };

            // OnOpen and OnClose only log; a close alone never starts a reconnect, only an error
            // does.
            ws.OnOpen += (sender, e) => Console.WriteLine("[WS] Connected: " + wsUrl);
            ws.OnClose += (sender, e) => Console.WriteLine($"[WS] Closed: {e.Code} {e.Reason}");
            
            Console.WriteLine("[WS] Connecting: " + wsUrl);

            // 嘗試連接
            ws.Connect();
            // websocket-sharp's Connect returns once the handshake has finished or failed, so
            // IsAlive here shows the result of that first attempt.
            Console.WriteLine($"[WS] IsAlive: {ws.IsAlive}");
        }
        /// <summary>
        /// True only after Start has created a socket that currently reports alive; before the
        /// first Start it is false because ws is null.
        /// </summary>
        public static bool IsConnected()
        {
            return ws != null && ws.IsAlive;
        }
    }
}
