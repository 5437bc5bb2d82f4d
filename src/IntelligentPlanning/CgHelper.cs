/*
 * The CG game of the 涨跌 lotteries: logs in at the LoginUrl the platform hands out, asks a
 * lottery's odds, and sends the plans as one addLotteryOrders request.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IntelligentPlanning
{
    /// <summary>
    /// Token and Api are static, so one CG session is shared by every caller. DoCgLogin has to
    /// succeed before Post, GetCgPrize or Bet, because Post builds its address from both values.
    /// </summary>
    public static class CgHelper
    {
        /// <summary>CG登录得到的令牌</summary>
        public static string Token = "";
        /// <summary>CG登录得到的接口地址</summary>
        public static string Api = "";

        /// <param name="pWriteLog">把登录回应写入日志</param>
        public static bool DoCgLogin(string pLoginUrl, bool pWriteLog)
        {
            string html = "";
            // GetResponseNoToken passes pAddToken false, so the platform's logged-in header is not
            // sent to the CG login address.
            HttpHelper.GetResponseNoToken(ref html, pLoginUrl, "GET", string.Empty, "", 10000);
            if (pWriteLog) LogFunction.WriteLog("CG登录:" + html);
            // A reply without a "token" key returns false and leaves the earlier Token and Api in
            // place. This includes the empty reply that SendRequest leaves when the request fails.
            if (!html.Contains("\"token\"")) return false;
            var login = JObject.Parse(html);
            Token = login["token"].ToString();
            Api = login["api"].ToString();
            return true;
        }

        private static string Post(string pQuery, object pVariables)
        {
            string html = "";
            // The body is a GraphQL request: the query text and its variables object, serialized
            // together as one JSON object.
            var data = JsonConvert.SerializeObject(new { query = pQuery, variables = pVariables });
            HttpHelper.SendRequest(ref html, Api + "?token=" + Token, "POST", data, "", 10000, pAddToken: false);
            return html;
        }

        /// <summary>CG赔率</summary>
        public static string GetCgPrize(string pLotteryId)
        {
            var html = Post("query($lotteryId:String!){lotteryOdds(lotteryId:$lotteryId)}", new { lotteryId = pLotteryId });
            // When the reply lacks lotteryOdds the result is an empty string; otherwise it is the
            // data.lotteryOdds value as text.
            return html.Contains("\"lotteryOdds\"") ? JObject.Parse(html)["data"]["lotteryOdds"].ToString() : "";
        }

        /// <summary>把方案的号码作为一次addLotteryOrders发送,失败时pHint为回应</summary>
        public static bool Bet(string pLotteryId, string pPrize, List<ConfigurationStatus.SCPlan> planList, ref string pHint)
        {
            var orders = new List<object>();
            string issue = "";
            // Simulated plans are skipped. The one request carries a single issue, which is the
            // CurrentExpect of the last plan that is sent.
            foreach (var plan in planList.Where(t => !t.IsMNBets))
            {
                issue = plan.CurrentExpect;
                foreach (var numbers in plan.PlayNumberDic.Values)
                {
                    // Stopped keys are left out, and every other key becomes one order. Its amount
                    // is Money times the key's multiple: Money 2 with TimesDic 5 gives 10, and a
                    // key missing from TimesDic gives 2. With no orders, the request is still sent
                    // with an empty list.
                    foreach (var numberKey in numbers.Keys.Where(t => !plan.DataStop(t)))
                    {
                        orders.Add(new { content = numbers[numberKey], amount = plan.Money * plan.AutoTimes(numberKey), odds = pPrize });
                    }
                }
            }
            var html = Post("mutation($input:AddLotteryOrdersInput!){addLotteryOrders(input:$input){success}}",
                new { input = new { lotteryId = pLotteryId, issue, orders } });
            // Only a reply starting with "{" is parsed. Anything else, such as an empty reply,
            // leaves result null, and pHint receives the raw reply.
            var result = html.StartsWith("{") ? JsonConvert.DeserializeObject<CgBetResult>(html) : null;
            if (result?.data?.addLotteryOrders?.success == true)
            {
                pHint = "投注成功";
                return true;
            }
            pHint = html;
            return false;
        }
    }
}
