using System;
using System.IO;
using XBeeModule;
using ZigBeeOp;

namespace ZigBeeExplorer.Tests
{
    /// <summary>
    /// The module stand-in on a free port with the shipped network, and a CommOpCore linked to it.
    /// Settings lines given to the constructor replace the shipped ones.
    /// </summary>
    internal class ModuleLink : IDisposable
    {
        public readonly Module Module;
        public readonly CommOpCore Core = new CommOpCore();

        public ModuleLink(bool apiMode, bool series1, string settings = "")
        {
            // A discovery time of 1 s keeps the searches short.
            string network = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "network.txt")) + "\nNT=A\n" + settings;
            Module = new Module(network, apiMode, series1);
            NetData data = new NetData(LinkType.TCPClient);
            data.Host = "127.0.0.1";
            data.RemotePort = Module.Start(0);
            Core.Open(data);
        }

        public void Dispose()
        {
            Core.Close();
            Module.Stop();
        }
    }
}
