// Stand-in for the radio module (a device that is not rebuilt): command line around Module.
using System;
using System.IO;
using System.Threading;

namespace XBeeModule
{
    public static class Program
    {
        // mono XBeeModule.exe PORT [NETWORKFILE] [--api] [--series1]; PORT 0 takes a free port.
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono XBeeModule.exe PORT [NETWORKFILE] [--api] [--series1]");
                return 2;
            }
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "network.txt");
            bool api = false, series1 = false;
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--api") api = true;
                else if (args[i] == "--series1") series1 = true;
                else file = args[i];
            }
            Module module = Module.FromFile(file, api, series1);
            Console.WriteLine(module.Start(int.Parse(args[0])));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
