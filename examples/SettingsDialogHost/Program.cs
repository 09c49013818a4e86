using System;
using System.Windows.Forms;
using ZigBeeOp;
using ZigBeeOp.PlugIns;

namespace SettingsDialogHost
{
    /// <summary>
    /// Does the host terminal program's part for the module settings dialog: opens a link and
    /// shows the dialog on it. Arguments: a serial port (PORT), a TCP module (HOST PORT), or none
    /// for the link dialog.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            LinkData data;
            if (args.Length == 2)
            {
                NetData netData = new NetData(LinkType.TCPClient);
                netData.Host = args[0];
                netData.RemotePort = int.Parse(args[1]);
                data = netData;
            }
            else if (args.Length == 1)
            {
                PortData portData = new PortData();
                portData.PortName = args[0];
                data = portData;
            }
            else
            {
                SelectLinkType dlg = new SelectLinkType();
                dlg.Data = new PortData();
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                data = dlg.Data;
            }

            CommOpCore core = new CommOpCore();
            core.Open(data);
            Application.Run(new frmXBeeDeviceProperty(core));
            core.Close();
        }
    }
}
