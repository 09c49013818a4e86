using System;
using System.IO;

namespace ZigBeeExplorer
{
    /// <summary>
    /// The last serial port and baud rate, kept as "name=value" lines in SearchConfig.txt beside
    /// the program.
    /// </summary>
    public class SearchConfig
    {
        public string PortName1 = string.Empty;
        public int Baudrate1 = 9600;

        private static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SearchConfig.txt"); }
        }

        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] pair = line.Split(new char[] { '=' }, 2);
                if (pair[0] == "PortName1")
                {
                    PortName1 = pair[1];
                }
                else if (pair[0] == "Baudrate1")
                {
                    Baudrate1 = int.Parse(pair[1]);
                }
            }
        }

        public void Save()
        {
            File.WriteAllLines(FilePath, new string[] { "PortName1=" + PortName1, "Baudrate1=" + Baudrate1 });
        }
    }
}
