/*
 * Starts the platform stand-in: mono PlatformStandIn.exe [httpPort=5080] [feedPort=443] [intervalSeconds=10]
 */
using System;
using System.IO;
using System.Threading;

namespace PlatformStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 5080;
            Platform.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.json"));
            int feedPort = args.Length > 1 ? int.Parse(args[1]) : 443;
            int interval = args.Length > 2 ? int.Parse(args[2]) : 10;
            Platform.Start(httpPort);
            Feed.Start(feedPort, interval * 1000);
            Console.WriteLine($"Platform stand-in: http://dd.platform.test:{httpPort}, feed wss://ws.platform.test:{feedPort} every {interval} s");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
