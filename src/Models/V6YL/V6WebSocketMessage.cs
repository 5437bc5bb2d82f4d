/*
 * A frame of the results feed: the message type, the numbers of the latest draw, and the draw
 * numbers, on the message itself or in one log object per game.
 */
namespace Models.V6YL
{
    public class V6WebSocketMessage
    {
        public V6Message message { get; set; }
    }

    public class V6Message
    {
        public string type { get; set; }
        public string last_k3_num { get; set; }
        public string last_pk10_num { get; set; }
        public string last_tw5_num { get; set; }
        public string last11_5_num { get; set; }
        public string last10_6_num { get; set; }
        public string last5_num { get; set; }
        public string periods { get; set; }
        public string next_periods { get; set; }
        public V6LotteryLog lottery_log05 { get; set; }
        public V6LotteryLog lottery_log033 { get; set; }
        public V6LotteryLog lottery_log103 { get; set; }
        public V6LotteryLog lottery_log303 { get; set; }
        public V6LotteryLog lottery_log503 { get; set; }
        public V6LotteryLog tw_lottery_log { get; set; }
        public V6LotteryLog eth_lottery_log { get; set; }
        public V6LotteryLog eth_lottery_log01 { get; set; }
        public V6LotteryLog eth_lottery_log03 { get; set; }
        public V6LotteryLog eth_lottery_log05 { get; set; }
        public V6LotteryLog bsc_lottery_log01 { get; set; }
        public V6LotteryLog bsc_lottery_log03 { get; set; }
        public V6LotteryLog bsc_lottery_log05 { get; set; }
    }

    public class V6LotteryLog
    {
        /// <summary>本期期号</summary>
        public string periods { get; set; }
        /// <summary>下期期号</summary>
        public string next_periods { get; set; }
    }
}
