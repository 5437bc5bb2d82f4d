/*
 * Starts the platform stand-in: mono PlatformStandIn.exe [httpPort=5080]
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
            Platform.Start(httpPort);
            Console.WriteLine($"Platform stand-in: http://dd.platform.test:{httpPort}, next draw {Platform.NextExpect}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
