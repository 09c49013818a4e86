using System.Text;

namespace ZigBeeOp
{
	public static class HelpFunction
	{
		/// <summary>
		/// ISO-8859-1 maps each byte to one character and back.
		/// </summary>
		public static Encoding GetISO8859Encoding()
		{
			return Encoding.GetEncoding("ISO-8859-1");
		}

		public static string ConvertBytesToString(byte[] data)
		{
			return GetISO8859Encoding().GetString(data);
		}
	}
}
