/*
 * HTTP requests for the platform adapters: one shared cookie container for all requests, and the
 * header that logged-in requests carry.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using WebLog;

namespace IntelligentPlanning
{
    /// <summary>
    /// Every request is given the one static CookieContainer, so cookies set at login are sent on
    /// later calls by any adapter. BetsTokenKey and BetsTokenValue form one header that is added to
    /// every request unless pAddToken is false.
    /// </summary>
    public static class HttpHelper
    {
        private static readonly CookieContainer cookieContainer = new CookieContainer();
        public static string BetsTokenKey = "";
        public static string BetsTokenValue = "";

        /// <summary>不带Bearer的访问令牌</summary>
        public static string BetsToken => BetsTokenValue.Replace("Bearer ", "");

        public static HttpStatusCode GetResponse(ref string pHtml, string pUrl, string pMethod, string pData, string pReferer, int pTimeout)
        {
            // Unlike the default of SendRequest, a POST sent here goes out as a form body, not
            // JSON.
            return SendRequest(ref pHtml, pUrl, pMethod, pData, pReferer, pTimeout, pIsJson: false);
        }

        /// <summary>不带令牌头的请求</summary>
        public static HttpStatusCode GetResponseNoToken(ref string pHtml, string pUrl, string pMethod, string pData, string pReferer, int pTimeout)
        {
            return SendRequest(ref pHtml, pUrl, pMethod, pData, pReferer, pTimeout, pAddToken: false);
        }

        /// <summary>
        /// 发送请求,pHtml为返回内容(错误状态也读取),无回应为空
        /// </summary>
        /// <param name="pCharset">请求内容的编码</param>
        /// <param name="pIsJson">请求内容是JSON,否则为表单</param>
        /// <param name="pAccept">Accept头,空为不设</param>
        /// <param name="pAddToken">带上令牌头</param>
        /// <param name="pID">账号,写入错误日志</param>
        public static HttpStatusCode SendRequest(ref string pHtml, string pUrl, string pMethod, string pData, string pReferer, int pTimeout = 10000,
            string pCharset = "UTF-8", bool pIsJson = true, string pAccept = "", bool pAddToken = true, string pID = "")
        {
            // The body is cleared first, so a request that fails without any reply leaves it
            // empty.
            pHtml = "";
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(pUrl);
                request.Method = pMethod;
                request.Timeout = pTimeout;
                request.CookieContainer = cookieContainer;
                // An empty referer or Accept value means the header is not set at all.
                if (pReferer != "") request.Referer = pReferer;
                if (pAccept != "") request.Accept = pAccept;
                // The header is sent only once BetsTokenKey is set, so requests made before login
                // carry none.
                if (pAddToken && BetsTokenKey != "") request.Headers[BetsTokenKey] = BetsTokenValue;
                if (pMethod == "POST")
                {
                    request.ContentType = pIsJson ? "application/json" : "application/x-www-form-urlencoded";
                    // The body is encoded with pCharset, but ReadBody always reads the reply as
                    // UTF-8.
                    byte[] bytes = Encoding.GetEncoding(pCharset).GetBytes(pData);
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                // For error statuses GetResponse throws WebException. The filter below catches
                // those that carry a reply, so their body and status are still returned.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    pHtml = ReadBody(response);
                    return response.StatusCode;
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                pHtml = ReadBody(response);
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                WebLogAgent.Error($"{pID} {pUrl} {ex.Message}");
                return 0;
            }
        }

        private static string ReadBody(HttpWebResponse pResponse)
        {
            using (var reader = new StreamReader(pResponse.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>把pUrl收到的Cookie设为整个主机有效</summary>
        public static void ConvertCookie(string pUrl, string pHost)
        {
            // GetCookies gives the cookies that match pUrl's host and path. Each one not already
            // on path "/" is added again under path "/" and domain pHost.
            foreach (Cookie cookie in cookieContainer.GetCookies(new Uri(pUrl)))
            {
                // 已对整个主机有效的不再复制,免得旧值盖过新收到的值
                if (cookie.Path != "/") cookieContainer.Add(new Cookie(cookie.Name, cookie.Value, "/", pHost));
            }
        }

        /// <summary>pUrl的Cookie,如 a=1; b=2</summary>
        public static string GetHttpHelperCookieString(string pUrl)
        {
            return cookieContainer.GetCookieHeader(new Uri(pUrl));
        }

        public static void SaveCookies(string pCookieString, string pHost)
        {
            // "a=1; b=2" is split at ';' and each part is trimmed. Each part is then split at its
            // first '=' only, so a value containing '=' stays whole, and a part with no '=' gets
            // an empty value.
            foreach (string item in pCookieString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = item.Trim().Split(new[] { '=' }, 2);
                cookieContainer.Add(new Cookie(pair[0], pair.Length > 1 ? pair[1] : "", "/", pHost));
            }
        }
    }
}
