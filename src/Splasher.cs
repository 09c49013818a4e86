using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZigBeeExplorer
{
    /// <summary>
    /// Shows a splash form on the UI thread while the main form loads.
    /// </summary>
    public static class Splasher
    {
        private static Form mSplash;

        public static void Show(Type splashType)
        {
            mSplash = (Form)Activator.CreateInstance(splashType);
            mSplash.Show();
            Application.DoEvents();
        }

        public static string Status
        {
            set
            {
                SplashScreen splash = mSplash as SplashScreen;
                if (splash != null)
                {
                    splash.lblStatus.Text = value;
                    Application.DoEvents();
                }
            }
        }

        public static void Close()
        {
            if (mSplash != null)
            {
                mSplash.Close();
                mSplash = null;
            }
        }
    }

    public class SplashScreen : Form
    {
        internal Label lblStatus;

        public SplashScreen()
        {
            Label lblTitle = new Label();
            lblTitle.Text = Application.ProductName;
            lblTitle.Font = new Font(Font.FontFamily, 16F, FontStyle.Bold);
            lblTitle.SetBounds(10, 30, 340, 40);
            lblStatus = new Label();
            lblStatus.SetBounds(10, 110, 340, 20);
            Controls.Add(lblTitle);
            Controls.Add(lblStatus);
            ClientSize = new Size(360, 140);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }
    }
}
