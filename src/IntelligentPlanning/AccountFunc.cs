/*
 * One account's working set: the chosen lottery, the account and its platform configuration, the
 * platform adapter, and the request time-outs.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace IntelligentPlanning
{
    public class AccountFunc
    {
        public ConfigurationStatus configurationStatus;
        public ConfigurationStatus.SCAccountData scAccountData;
        public PTBase ptBase;
        /// <summary>需要谷歌验证码登录的软件标识</summary>
        public List<string> PTList_NeedGoogleAuth = (ConfigurationManager.AppSettings["NeedGoogleAuth"] ?? "").Split(',').ToList();
        /// <summary>请求超时(毫秒)</summary>
        public int requestTimeout = 10000;
        /// <summary>投注请求超时(毫秒)</summary>
        public int betsTimeout = 15000;

        /// <summary>位置名称对应的序号</summary>
        public Dictionary<string, int> GetPositionDictionary()
        {
            return new Dictionary<string, int> { { "万", 0 }, { "千", 1 }, { "百", 2 }, { "十", 3 }, { "个", 4 } };
        }
    }
}
