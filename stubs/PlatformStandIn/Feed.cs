/*
 * Stand-in for the platform's results feed: a TLS websocket server that refuses a token the
 * platform stand-in did not issue and, at every interval, draws numbers at random, counts the period
 * on and broadcasts the frames of each type WebSocketHelper reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace PlatformStandIn
{
    public static class Feed
    {
        private static WebSocketServer server;
        private static Timer timer;
        private static readonly Random random = new Random();

        public static void Start(int pPort, int pIntervalMs)
        {
            server = new WebSocketServer(IPAddress.Any, pPort, true);
            server.SslConfiguration.ServerCertificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "feed.pfx"), "standin");
            server.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            server.AddWebSocketService<FeedSession>("/");
            server.Start();
            timer = new Timer(_ => Broadcast(), null, pIntervalMs, pIntervalMs);
        }

        private class FeedSession : WebSocketBehavior
        {
            protected override void OnOpen()
            {
                bool known;
                lock (Platform.Lock) known = Platform.Tokens.ContainsKey(Context.QueryString["token"] ?? "");
                if (!known) Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "token");
            }
        }

        /// <summary>count numbers from min to max, each once when pDistinct.</summary>
        private static string Numbers(int pCount, int pMin, int pMax, bool pDistinct, string pFormat = "0")
        {
            var numbers = pDistinct
                ? Enumerable.Range(pMin, pMax - pMin + 1).OrderBy(_ => random.Next()).Take(pCount)
                : Enumerable.Range(0, pCount).Select(_ => random.Next(pMin, pMax + 1));
            return string.Join(",", numbers.Select(t => t.ToString(pFormat)));
        }

        private static void Broadcast()
        {
            object log;
            string periods, next;
            lock (Platform.Lock)
            {
                Platform.Period++;
                periods = Platform.PeriodName(Platform.Period);
                next = Platform.PeriodName(Platform.Period + 1);
                log = new { periods, next_periods = next };
            }
            // the TRON draws come one frame for each kind of numbers, each with the logs of its games
            Send(new { type = "lottery_v2_broadcast", last_k3_num = Numbers(3, 1, 6, false), lottery_log033 = log, lottery_log103 = log, lottery_log303 = log, lottery_log503 = log });
            Send(new { type = "lottery_v2_broadcast", last_pk10_num = Numbers(10, 1, 10, true, "00"), lottery_log033 = log });
            Send(new { type = "lottery_v2_broadcast", last11_5_num = Numbers(5, 1, 11, true, "00"), lottery_log103 = log, lottery_log303 = log, lottery_log503 = log });
            Send(new
            {
                type = "lottery_v2_broadcast", last5_num = Numbers(5, 0, 9, false),
                lottery_log05 = log, lottery_log033 = log, lottery_log103 = log, lottery_log303 = log, lottery_log503 = log
            });
            Send(new { type = "tw_lottery_v2_broadcast", last_tw5_num = Numbers(5, 0, 9, false), tw_lottery_log = log });
            Send(new
            {
                type = "eth_lottery_v2_broadcast", last10_6_num = Numbers(6, 1, 6, true), last5_num = Numbers(5, 0, 9, false),
                last11_5_num = Numbers(5, 1, 11, true, "00"), last_pk10_num = Numbers(10, 1, 10, true, "00"), last_k3_num = Numbers(3, 1, 6, false),
                eth_lottery_log = log, eth_lottery_log01 = log, eth_lottery_log03 = log, eth_lottery_log05 = log
            });
            Send(new
            {
                type = "bsc_lottery_v2_broadcast", last5_num = Numbers(5, 0, 9, false), last11_5_num = Numbers(5, 1, 11, true, "00"),
                last_pk10_num = Numbers(10, 1, 10, true, "00"), last_k3_num = Numbers(3, 1, 6, false),
                bsc_lottery_log01 = log, bsc_lottery_log03 = log, bsc_lottery_log05 = log
            });
            foreach (string type in new[] { "lottery1_wsds", "lottery3_wsds", "lottery5_wsds" })
            {
                Send(new { type, periods, next_periods = next });
            }
        }

        private static void Send(object pMessage)
        {
            server.WebSocketServices.Broadcast(JsonConvert.SerializeObject(new { message = pMessage }));
        }
    }
}
