using System;
using System.Windows.Forms;
using ZigBeeOp;

namespace ZigBeeExplorer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmSearchZigBee());
        }
    }
}
