/*
 * Drives CommOpCore over real loopback sockets as a TCP client, as a TCP server and over UDP, with
 * the test playing the other end. It checks what CommOpCore reports through its events: link
 * status, sent block sizes, received bytes and line-signal text. Recorder collects those events
 * and Wait polls for them, so no test assumes when an event arrives. The last test also sends a
 * file, a timed wait and a DTR/RTS setting through SendData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZigBeeOp;
using ZigBeeOp.Data;

namespace ZigBeeExplorer.Tests
{
    public class LinkTests
    {
        /// <summary>
        /// Records what a CommOpCore reports.
        /// </summary>
        private class Recorder
        {
            public readonly List<LinkStatus> Status = new List<LinkStatus>();
            public readonly List<int> Sent = new List<int>();
            public readonly List<string> Lines = new List<string>();
            public readonly MemoryStream Received = new MemoryStream();

            public Recorder(CommOpCore core)
            {
                // Each handler appends its event's payload: the new status, the length of a sent
                // block, a line-signal text, or the received bytes.
                core.LinkStatusChanged += (s, e) => { lock (Status) Status.Add(e.Status); };
                core.DataSent += (s, e) => { lock (Sent) Sent.Add(e.Data.Length); };
                core.LineStatusChanged += (s, e) => Lines.Add(e.Info);
                core.DataReceived += (s, e) => { lock (Received) Received.Write(e.Data, 0, e.Data.Length); };
            }

            /// <summary>
            /// Waits until at least length bytes have arrived, then returns everything received so
            /// far, which may be more than length.
            /// </summary>
            public string Text(int length)
            {
                Wait(() => Received.Length >= length);
                lock (Received) return Encoding.ASCII.GetString(Received.ToArray());
            }
        }

        /// <summary>
        /// Polls every 20 ms for up to 10 seconds. The final Assert makes a timeout fail the test
        /// instead of letting it go on.
        /// </summary>
        internal static void Wait(Func<bool> done)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < deadline)
            {
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Port 0 lets the system choose a free port; the listener is stopped again so the code
        /// under test can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked for, so the reads repeat until count bytes
        /// are in.
        /// </summary>
        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                read += stream.Read(buffer, read, count - read);
            }
            return buffer;
        }

        private static CommonData Text(string text)
        {
            CommonData data = new CommonData();
            data.Content = Encoding.ASCII.GetBytes(text);
            return data;
        }

        /// <summary>
        /// A CommOpCore opened as a TCP client to the listener.
        /// </summary>
        internal static CommOpCore OpenTcpClient(TcpListener listener, Action<CommOpCore> subscribe)
        {
            NetData data = new NetData(LinkType.TCPClient);
            data.Host = "127.0.0.1";
            data.RemotePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            CommOpCore core = new CommOpCore();
            // Subscribing before Open lets the handlers see the status that Open reports; the
            // "Connected Disconnected" checks rely on it.
            subscribe(core);
            core.Open(data);
            return core;
        }

        [Fact]
        public void TcpClientSendsInBlocksAndCountsBothWays()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Recorder recorder = null;
            CommOpCore core = OpenTcpClient(listener, c => recorder = new Recorder(c));
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Assert.True(core.IsConnected);
                core.SendData(Text(new string('x', 600)));
                // Both 600 bytes arrive at the peer.
                Assert.Equal(600, ReadExactly(peer.GetStream(), 600).Length);
                Wait(() => recorder.Sent.Count == 2);
                // The single 600-byte send is reported as two blocks, 512 then 88.
                Assert.Equal(new[] { 512, 88 }, recorder.Sent);

                peer.GetStream().Write(Encoding.ASCII.GetBytes("OK\r"), 0, 3);
                Assert.Equal("OK\r", recorder.Text(3));
                // Send reads 600 bytes in the 2 blocks seen above; Recv reads 3 bytes with a count
                // of 1.
                Assert.EndsWith("| Recv:3/1 | Send: 600/2", core.GetStatusString());
            }
            core.Close();
            listener.Stop();
            // Exactly two statuses are reported over the link's life, Connected first.
            Assert.Equal("Connected Disconnected", string.Join(" ", recorder.Status));
            Assert.True(core.IsClosed);
        }

        [Fact]
        public void TcpServerTakesOneClient()
        {
            NetData data = new NetData(LinkType.TCPServer);
            data.LocalPort = FreePort();
            CommOpCore core = new CommOpCore();
            Recorder recorder = new Recorder(core);

            // The server listens on LocalPort from Open on, and the peer connects to it
            // afterwards.
            core.Open(data);
            using (TcpClient peer = new TcpClient("127.0.0.1", data.LocalPort))
            {
                peer.GetStream().Write(Encoding.ASCII.GetBytes("+++"), 0, 3);
                Assert.Equal("+++", recorder.Text(3));
                // The reply goes back to the one client that connected.
                core.SendDataSync(Text("OK\r"));
                Assert.Equal("OK\r", Encoding.ASCII.GetString(ReadExactly(peer.GetStream(), 3)));
            }
            core.Close();
            Assert.Contains(LinkStatus.Connected, recorder.Status);
            // Only Connected is checked in the list, but after Close the current status must be
            // Disconnected.
            Assert.Equal(LinkStatus.Disconnected, core.LinkStatus);
        }

        [Fact]
        public void UdpSendsToTheRemotePortAndListensOnTheLocalPort()
        {
            using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                NetData data = new NetData(LinkType.UDP);
                data.Host = "127.0.0.1";
                // RemotePort is the peer's own port, so sends from the core reach it.
                data.RemotePort = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
                // The core receives on LocalPort, which is where the peer sends its reply.
                data.LocalPort = FreePort();
                CommOpCore core = new CommOpCore();
                Recorder recorder = new Recorder(core);

                core.Open(data);
                core.SendDataSync(Text("ATND\r"));
                IPEndPoint from = null;
                Assert.Equal("ATND\r", Encoding.ASCII.GetString(peer.Receive(ref from)));
                peer.Send(Encoding.ASCII.GetBytes("OK\r"), 3, new IPEndPoint(IPAddress.Loopback, data.LocalPort));
                Assert.Equal("OK\r", recorder.Text(3));
                core.Close();
                Assert.Equal("Connected Disconnected", string.Join(" ", recorder.Status));
            }
        }

        [Fact]
        public void FilesWaitsAndLineSignalsGoThroughSendData()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Recorder recorder = null;
            CommOpCore core = OpenTcpClient(listener, c => recorder = new Recorder(c));
            TcpClient peer = listener.AcceptTcpClient();

            CommonData file = new CommonData();
            file.Format = emViewFormat.File;
            file.Filename = Path.GetTempFileName();
            // 1300 bytes go out in blocks of 512, 512 and 1300 - 1024 = 276.
            File.WriteAllBytes(file.Filename, new byte[1300]);
            core.SendData(file);
            Assert.Equal(1300, ReadExactly(peer.GetStream(), 1300).Length);
            Wait(() => recorder.Sent.Count == 3);
            Assert.Equal(new[] { 512, 512, 276 }, recorder.Sent);

            CommonData wait = new CommonData();
            wait.Format = emViewFormat.WaitPeriod;
            wait.WaitInfo.WaitPeriod = 300;
            wait.WaitInfo.WaitPeriodUnit = WaitInfo.enumPeriodUnit.MilliSecond;
            DateTime start = DateTime.Now;
            core.SendData(wait);
            // SendData returns before the wait is over; IsSending stays true while the 300 ms run.
            Wait(() => core.IsSending);
            // A send during the wait throws instead of queueing.
            Assert.Throws<Exception>(() => core.SendData(Text("refused while waiting")));
            Wait(() => !core.IsSending);
            // The wait lasted at least the requested 300 ms from the moment it was sent.
            Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(300));

            CommonData signals = new CommonData();
            signals.Format = emViewFormat.ComStatus;
            signals.DTREnable = CheckState.Checked;
            signals.RTSEnable = CheckState.Unchecked;
            core.SendData(signals);
            // The DTR/RTS setting shows up as exactly one LineStatusChanged text, with two spaces
            // after each value.
            Assert.Equal(new[] { "DTR Enabled = True  RTS Enabled = False  " }, recorder.Lines);

            // The peer is closed before the core, and the temp file is deleted last.
            peer.Close();
            core.Close();
            listener.Stop();
            File.Delete(file.Filename);
        }
    }
}
