/*
 * Stand-in for the 鼎点 platform, its VR provider and its CG game, which can't be reached from
 * here: one small HTTP server that answers DDYL's requests in the shapes DDYL parses, from its own
 * state (platform.json's accounts and games, issued sessions and tokens, balances, draws).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformStandIn
{
    public class Account
    {
        public string Id, Password, Question, Answer, LastIP, GoogleSecret;
        public double Balance, Rebate;
        public bool Captcha, Locked;
    }

    public class PlatformData
    {
        public string EncryptKey, LotteryIds, BetTypes, CgOdds;
        public double FloorOdds;
        public double[] Discount;
        public List<string> VRLotteryIds;
        public Dictionary<string, string> CgGames;
        public Dictionary<string, double[]> Discounts;
        public List<Account> Accounts;
    }

    public static class Platform
    {
        public static PlatformData Data;
        private static HashSet<string> lotteryIds, betTypes;
        public static readonly object Lock = new object();
        private static readonly Random random = new Random();
        private static readonly string day = DateTime.Now.ToString("yyyyMMdd");
        /// <summary>The last drawn period; the feed counts it on.</summary>
        public static int Period = 1;
        /// <summary>Session cookie → the account logged in through it ("" before login).</summary>
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        /// <summary>Access token → (account, session).</summary>
        public static readonly Dictionary<string, (string Account, string Session)> Tokens = new Dictionary<string, (string, string)>();
        /// <summary>AuthToken waiting for a question's answer or a Google code → (account, session).</summary>
        private static readonly Dictionary<string, (string Account, string Session)> authTokens = new Dictionary<string, (string, string)>();
        /// <summary>Captcha Data → its code.</summary>
        public static readonly Dictionary<string, string> Captchas = new Dictionary<string, string>();
        /// <summary>Account → bet verification uid; VR and CG tickets, sessions and tokens → account.</summary>
        private static readonly Dictionary<string, string> uids = new Dictionary<string, string>(), grants = new Dictionary<string, string>();

        public static string PeriodName(int pPeriod) => $"{day}-{pPeriod:D4}";
        /// <summary>The draw open for bets, as the program writes it.</summary>
        public static string NextExpect => PeriodName(Period + 1).Replace("-", "");

        public static void Load(string pFile)
        {
            Data = JsonConvert.DeserializeObject<PlatformData>(File.ReadAllText(pFile));
            lotteryIds = Range(Data.LotteryIds);
            betTypes = Range(Data.BetTypes);
        }

        private static HashSet<string> Range(string pRanges)
        {
            var set = new HashSet<string>();
            foreach (var part in pRanges.Split(','))
            {
                var ends = part.Split('-').Select(int.Parse).ToArray();
                for (int i = ends[0]; i <= ends[ends.Length - 1]; i++) set.Add(i.ToString());
            }
            return set;
        }

        public static void Start(int pPort)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://+:{pPort}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        private static void Handle(HttpListenerContext pContext)
        {
            string body = new StreamReader(pContext.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var response = pContext.Response;
            string answer;
            try
            {
                lock (Lock) answer = Route(pContext.Request, response, body);
            }
            catch (Exception ex)
            {
                response.StatusCode = 400;
                answer = Json(new { Message = ex.Message });
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            response.ContentType = answer.StartsWith("<") ? "text/html; charset=utf-8" : "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static string Json(object pValue) => JsonConvert.SerializeObject(pValue);

        private static string NewKey() => Guid.NewGuid().ToString("N");

        private static Account Find(string pId) => Data.Accounts.FirstOrDefault(t => t.Id.Equals(pId, StringComparison.OrdinalIgnoreCase));

        private static string Unauthorized(HttpListenerResponse pResponse)
        {
            pResponse.StatusCode = 401;
            return Json(new { Message = "未登录或登录已过期,请重新登录" });
        }

        private static string Route(HttpListenerRequest pRequest, HttpListenerResponse pResponse, string pBody)
        {
            string path = pRequest.Url.AbsolutePath;
            string host = "http://" + pRequest.Url.Authority;
            string sid = pRequest.Cookies["ddsid"]?.Value;
            if (path == "/auth")
            {
                sid = NewKey();
                sessions[sid] = "";
                pResponse.AppendHeader("Set-Cookie", $"ddsid={sid}; path=/auth");
                return "<html><body>auth</body></html>";
            }
            if (path == "/Login")
            {
                if (sid != null)
                {
                    sessions.Remove(sid);
                    foreach (var token in Tokens.Where(t => t.Value.Session == sid).Select(t => t.Key).ToList()) Tokens.Remove(token);
                }
                return "<html><head><title>鼎点娱乐</title></head><body>鼎点娱乐 请登录</body></html>";
            }
            if (path == "/api/Token/Login")
            {
                return Login(pRequest, sid, JObject.Parse(pBody));
            }
            if (path == "/api/GraphicsCaptcha/Create")
            {
                string data = NewKey(), code = random.Next(1000, 10000).ToString();
                Captchas[data] = code;
                return Json(new { Data = data, ImageBase64Str = "data:image/png;base64," + Convert.ToBase64String(CaptchaPng(code)) });
            }
            if (path == "/api/Token/VerifyQuestions" || path == "/api/Token/GoogleAuth")
            {
                var input = JObject.Parse(pBody);
                if (!authTokens.TryGetValue((string)input["AuthToken"], out var pending)) return Json(new { Result = 2 });
                var account = Find(pending.Account);
                bool right = path.EndsWith("GoogleAuth")
                    ? new[] { 0, -30 }.Any(t => Totp(account.GoogleSecret, DateTime.UtcNow.AddSeconds(t)) == (string)input["GooglePassword"])
                    : (string)input["Answer"] == account.Answer;
                if (!right)
                {
                    pResponse.StatusCode = 400;
                    return path.EndsWith("GoogleAuth") ? Json(new { Result = 8 }) : Json(new { Result = 6, Errors = new { Answer = new[] { "答案错误" } } });
                }
                authTokens.Remove((string)input["AuthToken"]);
                return Issue(pending.Account, pending.Session);
            }
            if (path.StartsWith("/vr/"))
            {
                return VR(pRequest, pResponse, path, pBody);
            }
            if (path == "/cg/login")
            {
                if (!grants.TryGetValue("cgticket:" + pRequest.QueryString["ticket"], out var owner)) return Json(new { error = "登录失败" });
                string cgToken = NewKey();
                grants["cgtoken:" + cgToken] = owner;
                return Json(new { token = cgToken, api = host + "/cg/graphql" });
            }
            if (path == "/cg/graphql")
            {
                return Cg(pRequest.QueryString["token"], JObject.Parse(pBody));
            }

            // 以下需要登录
            string bearer = (pRequest.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            if (!Tokens.TryGetValue(bearer, out var login)) return Unauthorized(pResponse);
            Account user = Find(login.Account);
            string id = path.Substring(path.LastIndexOf('/') + 1);
            switch (path.Substring(0, path.LastIndexOf('/')))
            {
                case "/api/Token" when id == "Refresh":
                    Tokens.Remove(bearer);
                    return Issue(login.Account, login.Session);
                case "/api/Wallet" when id == "GetWalletAmount":
                    return user.Balance.ToString(CultureInfo.InvariantCulture);
                case "/api/Bet/UserGameInfo" when lotteryIds.Contains(id):
                    return Json(new { UserId = user.Id, UserReturnPoint = user.Rebate, IsNoDividendDirectAgent = false, LotteryGameID = id });
                case "/api/Bet/GameInfo" when lotteryIds.Contains(id):
                    return GameInfo();
                case "/api/Bet/IssueInfo" when lotteryIds.Contains(id):
                    return Json(new { SerialNumber = NextExpect });
                case "/api/Bet" when id == "GetBetVerification":
                    uids[user.Id] = NewKey();
                    return Json(new { uid = uids[user.Id] });
                case "/api/Bet" when id == "Confirm":
                    return Bet(user, JObject.Parse(pBody), false);
                case "/Home" when id == "VR" && Data.VRLotteryIds.Contains(pRequest.QueryString["id"]):
                    string ticket = NewKey();
                    grants["vrticket:" + ticket] = user.Id;
                    return $"<html><head><meta http-equiv=\"refresh\" content=\"0;url=http://vr.{pRequest.Url.Authority.Split(new[] { '.' }, 2)[1]}/vr/Account/Login?ticket={ticket}\"></head></html>";
                case "/api/ExternalGame" when id == "CreateOrLogin":
                    var input = JObject.Parse(pBody);
                    if (!Data.CgGames.ContainsKey((string)input["gameCode"] ?? "") || (string)input["gameType"] != "68") return Json(new { Success = false, LoginUrl = "" });
                    string cgTicket = NewKey();
                    grants["cgticket:" + cgTicket] = user.Id;
                    return Json(new { Success = true, LoginUrl = $"{host}/cg/login?ticket={cgTicket}" });
            }
            pResponse.StatusCode = 404;
            return Json(new { Message = "Not Found" });
        }

        private static string Login(HttpListenerRequest pRequest, string pSid, JObject pInput)
        {
            if (pSid == null || !sessions.ContainsKey(pSid)) return Json(new { Result = 2 });
            var account = Find((string)pInput["LoginId"] ?? "");
            if (account == null || account.Password != (string)pInput["Password"]) return Json(new { Result = 6 });
            if (account.Locked) return Json(new { Result = 1 });
            var captcha = pInput["GraphicsCaptcha"] as JObject;
            if (captcha != null)
            {
                string data = (string)captcha["Data"] ?? "";
                bool right = Captchas.TryGetValue(data, out var code) && code == (string)captcha["Code"];
                Captchas.Remove(data);
                if (!right) return Json(new { Result = 20 });
            }
            else
            {
                string authCode = MD5(account.Id.ToLower() + account.Password + Data.EncryptKey);
                if ((string)pInput["AuthCode"] != authCode) return Json(new { Result = 18 });
                if (account.Captcha) return Json(new { Result = 20 });
            }
            if (account.Question != null || account.GoogleSecret != null)
            {
                string authToken = NewKey();
                authTokens[authToken] = (account.Id, pSid);
                if (account.GoogleSecret != null) return Json(new { Result = 8, AuthToken = authToken });
                return Json(new
                {
                    Result = 5,
                    AuthToken = authToken,
                    DifferentIP = new { IP = account.LastIP, Date = DateTime.Now.AddDays(-1), CurrentIP = pRequest.RemoteEndPoint.Address.ToString() },
                    AuthQuestions = new[] { new { AuthQuestion = 1, AuthQuestionStr = account.Question } }
                });
            }
            return Issue(account.Id, pSid);
        }

        private static string Issue(string pAccount, string pSid)
        {
            string token = NewKey();
            Tokens[token] = (pAccount, pSid);
            sessions[pSid] = pAccount;
            return Json(new { Result = 0, access_token = token, expires_in = 2600 });
        }

        private static string GameInfo()
        {
            var infos = betTypes.ToDictionary(t => t, t =>
            {
                var discount = Data.Discounts.TryGetValue(t, out var d) ? d : Data.Discount;
                return new { State = true, Awards = new Dictionary<string, object> { { t, new { PrizeDiscount = discount[0], PrizeDiscount2 = discount[1] } } } };
            });
            return Json(new { FloorOdds = Data.FloorOdds, BetTypeInfos = infos, SerialNumber = NextExpect });
        }

        private static string VR(HttpListenerRequest pRequest, HttpListenerResponse pResponse, string pPath, string pBody)
        {
            if (pPath == "/vr/Account/Login")
            {
                if (!grants.TryGetValue("vrticket:" + pRequest.QueryString["ticket"], out var owner)) return "<html><body>ticket</body></html>";
                string vrsid = NewKey();
                grants["vrsid:" + vrsid] = owner;
                pResponse.AppendHeader("Set-Cookie", $"vrsid={vrsid}; path=/");
                return "<html><head><title>VR GAMING</title></head><body>VR GAMING</body></html>";
            }
            if (!grants.TryGetValue("vrsid:" + pRequest.Cookies["vrsid"]?.Value, out var account)) return Unauthorized(pResponse);
            if (pPath == "/vr/v/api/Bet/GameInfo") return GameInfo();
            if (pPath == "/vr/v/api/Bet/Confirm") return Bet(Find(account), JObject.Parse(pBody), true);
            pResponse.StatusCode = 404;
            return Json(new { Message = "Not Found" });
        }

        private static string Bet(Account pAccount, JObject pBet, bool pVR)
        {
            string lottery = (string)pBet["LotteryGameID"] ?? "";
            string error = null;
            double cost = 0;
            if (!lotteryIds.Contains(lottery) || Data.VRLotteryIds.Contains(lottery) != pVR) error = "彩种不存在";
            else if (!uids.TryGetValue(pAccount.Id, out var uid) || uid != (string)pBet["BetGuid"]) error = "投注校验失败";
            else if ((string)pBet["SerialNumber"] != NextExpect) error = "期号错误或已封单";
            foreach (var item in pBet["Bets"])
            {
                if (!betTypes.Contains((string)item["BetTypeCode"])) error = error ?? "玩法不存在";
                if (string.IsNullOrEmpty((string)item["Number"])) error = error ?? "号码错误";
                cost += (double)item["Unit"] * (int)item["Multiple"];
            }
            if (error == null && cost > pAccount.Balance) error = "余额不足";
            if (error != null) return Json(new { Success = false, ErrorMessage = error });
            pAccount.Balance -= cost;
            uids.Remove(pAccount.Id);
            return Json(new { Success = true, Data = new { Amount = cost } });
        }

        private static string Cg(string pToken, JObject pRequest)
        {
            string query = (string)pRequest["query"] ?? "";
            var variables = pRequest["variables"];
            string error;
            if (!grants.TryGetValue("cgtoken:" + pToken, out var owner)) error = "请先登录";
            else if (query.Contains("lotteryOdds"))
            {
                if (Data.CgGames.ContainsValue((string)variables["lotteryId"])) return Json(new { data = new { lotteryOdds = Data.CgOdds } });
                error = "彩种不存在";
            }
            else if (query.Contains("addLotteryOrders"))
            {
                var input = variables["input"];
                var account = Find(owner);
                var orders = input["orders"].ToList();
                double cost = orders.Sum(t => (double)t["amount"]);
                if (!Data.CgGames.ContainsValue((string)input["lotteryId"])) error = "彩种不存在";
                else if ((string)input["issue"] != NextExpect) error = "期号错误或已封单";
                else if (orders.Count == 0 || orders.Any(t => (string)t["content"] != "涨" && (string)t["content"] != "跌")) error = "号码错误";
                else if (cost > account.Balance) error = "余额不足";
                else
                {
                    account.Balance -= cost;
                    return Json(new { data = new { addLotteryOrders = new { success = true } } });
                }
            }
            else error = "不支持的请求";
            return Json(new { errors = new[] { new { message = Convert.ToBase64String(Encoding.UTF8.GetBytes(error)) } }, data = (object)null });
        }

        private static string MD5(string pText)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(pText)).Select(t => t.ToString("x2")));
            }
        }

        /// <summary>The Google code (TOTP, RFC 6238: HMAC-SHA1, 30 s, 6 digits) of a base32 secret.</summary>
        public static string Totp(string pSecret, DateTime pUtc)
        {
            var key = new List<byte>();
            int buffer = 0, bits = 0;
            foreach (char c in pSecret.ToUpper())
            {
                buffer = (buffer << 5) | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
                bits += 5;
                if (bits >= 8)
                {
                    key.Add((byte)(buffer >> (bits - 8)));
                    bits -= 8;
                }
            }
            long counter = (long)(pUtc - new DateTime(1970, 1, 1)).TotalSeconds / 30;
            byte[] message = BitConverter.GetBytes(counter).Reverse().ToArray();
            byte[] hash = new HMACSHA1(key.ToArray()).ComputeHash(message);
            int offset = hash[hash.Length - 1] & 15;
            int code = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            return (code % 1000000).ToString("D6");
        }

        private static byte[] CaptchaPng(string pCode)
        {
            using (var bitmap = new Bitmap(100, 36))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 18))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < 6; i++)
                {
                    graphics.DrawLine(Pens.Gray, random.Next(100), random.Next(36), random.Next(100), random.Next(36));
                }
                graphics.DrawString(pCode, font, Brushes.DarkBlue, 10, 4);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
