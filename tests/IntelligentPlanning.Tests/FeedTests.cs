/*
 * Runs the platform program as a separate process and checks the draw feed read by
 * WebSocketHelper. Frames for the selected lottery fill FrmMain.openDatas and the adapter's next
 * expect. Frames for other lotteries only change the helper's cache and the saved file, and a
 * token the platform did not issue ends the connection. One process serves all tests of a class
 * through the fixture, while each test opens its own connection and closes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Utility;
using Xunit;
using static IntelligentPlanning.ConfigurationStatus;

namespace IntelligentPlanning.Tests
{
    /// <summary>The stand-in program, started as a user starts it, by default with a feed frame every second.</summary>
    public class StandInProcess : IDisposable
    {
        /// <summary>
        /// HttpPort is set by its initializer before either constructor body runs. FeedPort is set
        /// in the protected constructor, so a subclass can choose it.
        /// </summary>
        public readonly int HttpPort = StandIn.FreePort(), FeedPort;
        private readonly Process process;

        public StandInProcess() : this(StandIn.FreePort(), 1)
        {
        }

        protected StandInProcess(int pFeedPort, int pInterval)
        {
            FeedPort = pFeedPort;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlatformStandIn.exe");
            // The program is started through mono and takes the HTTP port, the feed port and the
            // frame interval in seconds as arguments.
            process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {HttpPort} {FeedPort} {pInterval}") { UseShellExecute = false });
            // Tries the feed port up to 100 times, 100 ms apart (about 10 seconds), and returns as
            // soon as a connection is accepted. After the last try the constructor returns anyway.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", FeedPort).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    public class FeedTests : IClassFixture<StandInProcess>, IDisposable
    {
        private readonly StandInProcess standIn;

        public FeedTests(StandInProcess pStandIn)
        {
            standIn = pStandIn;
            // Draws left by an earlier test would let the count checks pass without a new frame.
            lock (FrmMain.openDatas) FrmMain.openDatas.Clear();
        }

        public void Dispose()
        {
            WebSocketHelper.ws?.Close();
        }

        private PTBase Start(LotteryType pType, string pToken = null)
        {
            var pt = StandIn.Login(pType, pLine: $"http://dd.platform.test:{standIn.HttpPort}");
            // A given token overwrites the one login stored, so the feed connects with it instead.
            if (pToken != null) HttpHelper.BetsTokenValue = "Bearer " + pToken;
            // Guards that the previous test's Dispose closed its connection.
            Assert.False(WebSocketHelper.IsConnected());
            WebSocketHelper.Start($"dd.platform.test:{standIn.FeedPort}");
            return pt;
        }

        private static bool WaitFor(Func<bool> pCondition)
        {
            // Makes up to 50 checks 100 ms apart (about 5 seconds), then one last check gives the
            // result.
            for (int i = 0; i < 50 && !pCondition(); i++) Thread.Sleep(100);
            return pCondition();
        }

        [Theory]
        [InlineData(LotteryType.ETHL5FC, "^\\d{5}$")]
        [InlineData(LotteryType.TRXHF3D, "^[1-6]{3}$")]
        public void SelectedGameDrawReachesOpenDatas(LotteryType pType, string pCode)
        {
            var pt = Start(pType);
            Assert.True(WebSocketHelper.IsConnected());
            Assert.True(WaitFor(() => FrmMain.openDatas.Count > 0));
            OpenData draw = FrmMain.openDatas[0];
            Assert.Matches(pCode, draw.Code);
            // The adapter's expect is one past the drawn one (draw 100 gives 101), and
            // CommFunc.NextExpect holds the same value.
            Assert.Equal((long.Parse(draw.Expect) + 1).ToString(), pt.Expect);
            Assert.Equal(pt.Expect, CommFunc.NextExpect);
            Assert.True(WebSocketHelper.TryGetValue(pType.ToString(), out string next));
            // The cached value for the lottery has 8 digits, a dash and 4 digits, unlike the plain
            // number in pt.Expect.
            Assert.Matches("^\\d{8}-\\d{4}$", next);

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "v6.txt");
            Assert.True(WaitFor(() =>
            {
                try
                {
                    // the feed rewrites the file on each frame, so it may be read empty or half written
                    var saved = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
                    // The file must hold all five of these lotteries, not only the selected one.
                    return new[] { "TRXHF3D", "TWSSC", "ETHL5FC", "BAPK10", "V6HASH5FC" }.All(saved.ContainsKey);
                }
                catch (Exception ex) when (ex is IOException || ex is JsonException)
                {
                    return false;
                }
            }));
            WebSocketHelper.ws.Close();
            Assert.False(WebSocketHelper.IsConnected());
        }

        [Fact]
        public void FramesForOtherGamesChangeOnlyTheCache()
        {
            WebSocketHelper.TryGetValue("ETHL1FC", out string before);
            var pt = Start(LotteryType.A65FC);
            // TryGetValue can fail before the first frame and leave before null. The wait ends on
            // the first cached value that differs from it.
            Assert.True(WaitFor(() => WebSocketHelper.TryGetValue("ETHL1FC", out string next) && next != before));
            // Waits 1.5 seconds, longer than the one-second frame interval, so frames for the
            // other game have had time to arrive.
            Thread.Sleep(1500);
            Assert.Empty(FrmMain.openDatas);
            Assert.Equal("", pt.Expect);
        }

        [Fact]
        public void AWrongTokenIsRefused()
        {
            Start(LotteryType.ETHL5FC, "not-issued");
            // The refusal shows only as the connection dropping, and no draw is stored.
            Assert.True(WaitFor(() => !WebSocketHelper.IsConnected()));
            Thread.Sleep(1500);
            Assert.Empty(FrmMain.openDatas);
        }
    }
}
