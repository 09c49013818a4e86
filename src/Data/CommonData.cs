using System.IO;
using System.Windows.Forms;

namespace ZigBeeOp.Data
{
	public enum emViewFormat
	{
		Text,
		Hex,
		Dec,
		File,
		WaitPeriod,
		WaitTime,
		ComStatus,
	}

	/// <summary>
	/// One item to send: bytes, a file, a wait, or the serial line signals.
	/// </summary>
	public class CommonData
	{
		public byte[] Content;
		public emViewFormat Format = emViewFormat.Text;
		public string Filename;
		public WaitInfo WaitInfo = new WaitInfo();
		public CheckState DTREnable = CheckState.Indeterminate;
		public CheckState RTSEnable = CheckState.Indeterminate;
		public CheckState BreakStatus = CheckState.Indeterminate;

		/// <summary>
		/// Bytes to send: the file's size for a file, else the content's.
		/// </summary>
		public long Length
		{
			get
			{
				if (Format == emViewFormat.File)
				{
					return new FileInfo(Filename).Length;
				}
				return Content == null ? 0 : Content.Length;
			}
		}

		/// <summary>
		/// Every line end in text ("\r\n", "\r" or "\n") becomes newLine.
		/// </summary>
		public static byte[] GetBytesFromTextString(string text, string newLine)
		{
			text = text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", newLine);
			return HelpFunction.GetISO8859Encoding().GetBytes(text);
		}
	}

	public struct ST_Symbol
	{
		public bool UseSymbol;
		public bool ShowNothing;
		public string Symbol;
	}
}
