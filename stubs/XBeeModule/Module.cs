// Stand-in for the radio module (a device that is not rebuilt): answers AT (transparent) or
// API frames over TCP on 127.0.0.1, with settings and remote nodes read from a network text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace XBeeModule
{
    public class Module
    {
        static readonly string[] NumberKeys = { "DH", "DL", "BD", "ID", "VR", "SH", "SL", "MY", "CH", "NT" };
        static readonly string[] ReadOnly = { "SH", "SL", "VR" };
        /// <summary>
        /// The silence around "+++" is a fixed 100 ms in this stub; the module takes it from its GT
        /// setting, 1 second by default.
        /// </summary>
        const int GuardMicroseconds = 100000;

        readonly bool api, series1;
        readonly Dictionary<string, ulong> numbers = new Dictionary<string, ulong>();
        readonly List<Dictionary<string, string>> nodes = new List<Dictionary<string, string>>();
        string ni = "";
        TcpListener listener;
        TcpClient current;
        volatile bool running;

        public Module(string networkText, bool apiMode, bool series1)
        {
            api = apiMode;
            this.series1 = series1;
            foreach (string key in NumberKeys) numbers[key] = 0;
            numbers["NT"] = series1 ? 0x19UL : 0x3CUL;
            foreach (string raw in networkText.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("NODE "))
                {
                    var node = new Dictionary<string, string>();
                    foreach (string field in line.Substring(5).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int eq = field.IndexOf('=');
                        if (eq > 0) node[field.Substring(0, eq).ToUpperInvariant()] = field.Substring(eq + 1);
                    }
                    nodes.Add(node);
                    continue;
                }
                int at = line.IndexOf('=');
                if (at <= 0) continue;
                string name = line.Substring(0, at).Trim().ToUpperInvariant(), value = line.Substring(at + 1).Trim();
                if (name == "NI") ni = value;
                else numbers[name] = ulong.Parse(value, NumberStyles.HexNumber);
            }
        }

        public static Module FromFile(string path, bool apiMode, bool series1)
        {
            return new Module(File.ReadAllText(path), apiMode, series1);
        }

        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            running = true;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            running = false;
            if (listener != null) listener.Stop();
            TcpClient c = current;
            if (c != null) c.Close();
        }

        void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                current = client;
                try
                {
                    if (api) ServeApi(client.Client); else ServeAt(client.Client);
                }
                catch (Exception) { }
                finally { client.Close(); current = null; }
            }
        }

        // ---- transparent (AT) mode ----

        void ServeAt(Socket s)
        {
            bool command = false;
            int burst = 0;          // bytes since the last silence
            bool burstOther = false; // any of them not '+'
            var line = new StringBuilder();
            byte[] buf = new byte[1024];
            while (true)
            {
                if (!s.Poll(GuardMicroseconds, SelectMode.SelectRead))
                {
                    if (burst == 3 && !burstOther)
                    {
                        // Command mode never times out in this stub; the module leaves it on its
                        // own once its CT time passes without a command.
                        command = true;
                        line.Length = 0;
                        Send(s, "OK\r");
                    }
                    burst = 0;
                    burstOther = false;
                    continue;
                }
                int n = s.Receive(buf);
                if (n <= 0) return;
                for (int i = 0; i < n; i++)
                {
                    char ch = (char)buf[i];
                    if (burst < 4) burst++;
                    if (ch != '+') burstOther = true;
                    // Bytes outside command mode are dropped here, whereas the module sends them
                    // over the air to its DH/DL destination.
                    if (!command || ch == '\n') continue;
                    if (ch != '\r') { line.Append(ch); continue; }
                    command = AtLine(s, line.ToString());
                    line.Length = 0;
                }
            }
        }

        // Answers one command line; returns whether command mode goes on.
        bool AtLine(Socket s, string line)
        {
            if (line.Length < 2 || line.Substring(0, 2).ToUpperInvariant() != "AT") { Send(s, "ERROR\r"); return true; }
            if (line.Length == 2) { Send(s, "OK\r"); return true; }
            if (line.Length < 4) { Send(s, "ERROR\r"); return true; }
            string cmd = line.Substring(2, 2).ToUpperInvariant(), param = line.Substring(4);
            if (cmd == "CN") { Send(s, "OK\r"); return false; }
            // WR only answers OK in this stub; the module saves its settings to non-volatile
            // memory.
            if (cmd == "WR") { Send(s, "OK\r"); return true; }
            // A parameter after ND is ignored here, while the module then looks only for the node
            // with that NI.
            if (cmd == "ND") { DiscoverAt(s); return true; }
            if (param.Length == 0)
            {
                if (cmd == "NI") Send(s, ni + "\r");
                else if (numbers.ContainsKey(cmd)) Send(s, numbers[cmd].ToString("X") + "\r");
                else Send(s, "ERROR\r");
                return true;
            }
            ulong value;
            bool ok;
            // Any hex value is stored here, with no check of a setting's range and no length limit
            // on NI; the module answers ERROR for values it does not accept.
            if (cmd == "NI") ok = SetSetting(cmd, param, 0);
            else ok = ulong.TryParse(param.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
                      && SetSetting(cmd, null, value);
            Send(s, ok ? "OK\r" : "ERROR\r");
            return true;
        }

        void DiscoverAt(Socket s)
        {
            var sb = new StringBuilder();
            foreach (var node in nodes)
            {
                string[] fields = series1
                    ? new[] { "MY", "SH", "SL", "DB", "NI" }
                    : new[] { "MY", "SH", "SL", "NI", "PARENT", "TYPE", "STATUS", "PROFILE", "MANUFACTURER" };
                foreach (string f in fields)
                    sb.Append(f == "NI" ? Text(node, "NI") : Number(node, f).ToString("X")).Append('\r');
                sb.Append('\r');
            }
            Send(s, sb.ToString());
            Thread.Sleep((int)numbers["NT"] * 100);
            Send(s, "\r");
        }

        // ---- API mode ----

        void ServeApi(Socket s)
        {
            var data = new List<byte>();
            byte[] buf = new byte[1024];
            while (true)
            {
                int n = s.Receive(buf);
                if (n <= 0) return;
                for (int i = 0; i < n; i++) data.Add(buf[i]);
                while (true)
                {
                    int start = data.IndexOf(0x7E);
                    if (start < 0) { data.Clear(); break; }
                    data.RemoveRange(0, start);
                    if (data.Count < 3) break;
                    int length = (data[1] << 8) | data[2];
                    if (data.Count < length + 4) break;
                    byte sum = 0;
                    for (int i = 3; i < length + 4; i++) sum += data[i];
                    byte[] frame = data.GetRange(3, length).ToArray();
                    data.RemoveRange(0, length + 4);
                    if (sum == 0xFF) ApiFrame(s, frame);
                }
            }
        }

        void ApiFrame(Socket s, byte[] frame)
        {
            // Frames of any other type get no answer in this stub, unlike the module, which also
            // handles other API frames such as queued AT commands and transmit requests.
            if (frame.Length < 4 || frame[0] != 0x08) return;
            byte id = frame[1];
            string cmd = Encoding.ASCII.GetString(frame, 2, 2).ToUpperInvariant();
            byte[] param = new byte[frame.Length - 4];
            Array.Copy(frame, 4, param, 0, param.Length);
            byte status = 0;
            var value = new List<byte>();
            if (cmd == "ND")
            {
                foreach (var node in nodes)
                {
                    value.Clear();
                    Put(value, Number(node, "MY"), 2);
                    Put(value, Number(node, "SH"), 4);
                    Put(value, Number(node, "SL"), 4);
                    if (series1) Put(value, Number(node, "DB"), 1);
                    value.AddRange(Encoding.ASCII.GetBytes(Text(node, "NI")));
                    value.Add(0);
                    if (!series1)
                    {
                        Put(value, Number(node, "PARENT"), 2);
                        Put(value, Number(node, "TYPE"), 1);
                        Put(value, Number(node, "STATUS"), 1);
                        Put(value, Number(node, "PROFILE"), 2);
                        Put(value, Number(node, "MANUFACTURER"), 2);
                    }
                    if (id != 0) Reply(s, id, cmd, 0, value);
                }
                return;
            }
            if (cmd == "WR" || cmd == "CN") { }
            else if (cmd != "NI" && !numbers.ContainsKey(cmd)) status = 2;
            else if (param.Length == 0)
            {
                if (cmd == "NI") value.AddRange(Encoding.ASCII.GetBytes(ni));
                else Put(value, numbers[cmd], ApiSize(cmd));
            }
            else
            {
                ulong number = 0;
                foreach (byte b in param) number = (number << 8) | b;
                if (!SetSetting(cmd, cmd == "NI" ? Encoding.ASCII.GetString(param) : null, number)) status = 1;
            }
            if (id != 0) Reply(s, id, cmd, status, value);
        }

        int ApiSize(string cmd)
        {
            switch (cmd)
            {
                case "SH": case "SL": case "DH": case "DL": case "BD": return 4;
                case "CH": case "NT": return 1;
                case "ID": return series1 ? 2 : 8;
                default: return 2;
            }
        }

        static void Reply(Socket s, byte id, string cmd, byte status, List<byte> value)
        {
            var frame = new List<byte> { 0x88, id, (byte)cmd[0], (byte)cmd[1], status };
            frame.AddRange(value);
            var packet = new List<byte> { 0x7E, (byte)(frame.Count >> 8), (byte)frame.Count };
            byte sum = 0;
            foreach (byte b in frame) sum += b;
            packet.AddRange(frame);
            packet.Add((byte)(0xFF - sum));
            s.Send(packet.ToArray());
        }

        static void Put(List<byte> list, ulong value, int size)
        {
            for (int i = size - 1; i >= 0; i--) list.Add((byte)(value >> (8 * i)));
        }

        // ---- shared ----

        // NI takes text; any other known, writable setting takes the number.
        bool SetSetting(string cmd, string text, ulong number)
        {
            if (Array.IndexOf(ReadOnly, cmd) >= 0) return false;
            if (cmd == "NI") { ni = text; return true; }
            if (!numbers.ContainsKey(cmd)) return false;
            numbers[cmd] = number;
            return true;
        }

        static string Text(Dictionary<string, string> node, string key)
        {
            string v;
            return node.TryGetValue(key, out v) ? v : "";
        }

        static ulong Number(Dictionary<string, string> node, string key)
        {
            string v = Text(node, key);
            return v.Length == 0 ? 0 : ulong.Parse(v, NumberStyles.HexNumber);
        }

        static void Send(Socket s, string text)
        {
            s.Send(Encoding.ASCII.GetBytes(text));
        }
    }
}
