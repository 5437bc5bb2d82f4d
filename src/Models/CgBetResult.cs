/*
 * Holds the fields of a bet-order response: a list of error messages, and data whose
 * addLotteryOrders reports success as a flag.
 */
using System.Collections.Generic;


namespace Models
{
    public class CgBetResult
    {
        public IEnumerable<CgBetResultError> errors { get; set; }

        public CgBetResultData data { get; set; }
    }

    public class CgBetResultError
    {
        /// <summary>
        /// 錯誤訊息
        /// </summary>
        public string message { get; set; }
    }

    public class CgBetResultData
    {
        public CgBetResultAddOrder addLotteryOrders { get; set; }
    }

    public class CgBetResultAddOrder
    {
        /// <summary>
        /// 是否下注成功
        /// </summary>
        public bool success { get; set; }
    }
}
