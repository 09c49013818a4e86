using System.Collections;
using System.Text;
using ZigBeeOp.Data;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp
{
	/// <summary>
	/// Builds and takes apart API frames: 0x7E, length (2 bytes, big-endian), frame data, checksum.
	/// </summary>
	public static class ZigBeeHelpFunc
	{
		public const byte START_DELIMITER = 0x7E;
		public const byte API_AT_COMMAND = 0x08;
		public const byte API_AT_COMMAND_RESPONSE = 0x88;
		private const byte FRAME_ID = 0x01;

		/// <summary>
		/// Takes the first whole frame with a correct checksum off the front of the buffer. Bytes
		/// before a start delimiter are dropped, and so is the delimiter of a frame whose checksum
		/// is wrong; a partial frame stays. Returns null when no whole frame is there.
		/// </summary>
		public static byte[] GetValidData(ArrayList buffer)
		{
			while (true)
			{
				int start = buffer.IndexOf(START_DELIMITER);
				if (start < 0)
				{
					buffer.Clear();
					return null;
				}
				buffer.RemoveRange(0, start);
				if (buffer.Count < 3)
				{
					return null;
				}
				int frameLength = (((byte)buffer[1] << 8) | (byte)buffer[2]) + 4;
				if (buffer.Count < frameLength)
				{
					return null;
				}
				byte[] frame = new byte[frameLength];
				buffer.CopyTo(0, frame, 0, frameLength);
				if (IsChecksumValid(frame))
				{
					buffer.RemoveRange(0, frameLength);
					return frame;
				}
				buffer.RemoveAt(0);
			}
		}

		/// <summary>
		/// The frame data and the checksum add up to 0xFF in their low byte.
		/// </summary>
		public static bool IsChecksumValid(byte[] frame)
		{
			return (SumFrameData(frame) & 0xFF) == 0xFF;
		}

		/// <summary>
		/// The sum of the bytes after the length: frame data and checksum.
		/// </summary>
		private static int SumFrameData(byte[] frame)
		{
			int sum = 0;
			for (int i = 3; i < frame.Length; i++)
			{
				sum += frame[i];
			}
			return sum;
		}

		public static CommonData GetATCommandData(string cmd)
		{
			return GetATCommandData(cmd, string.Empty);
		}

		/// <summary>
		/// An AT command frame; hexParam is the parameter's bytes as hex text, spaces allowed.
		/// </summary>
		public static CommonData GetATCommandData(string cmd, string hexParam)
		{
			hexParam = hexParam.Replace(" ", string.Empty);
			byte[] frame = new byte[8 + hexParam.Length / 2];
			int length = frame.Length - 4;
			frame[0] = START_DELIMITER;
			frame[1] = (byte)(length >> 8);
			frame[2] = (byte)length;
			frame[3] = API_AT_COMMAND;
			frame[4] = FRAME_ID;
			frame[5] = (byte)cmd[0];
			frame[6] = (byte)cmd[1];
			for (int i = 0; i < hexParam.Length / 2; i++)
			{
				frame[7 + i] = System.Convert.ToByte(hexParam.Substring(i * 2, 2), 16);
			}
			// The checksum byte is still 0 here, so the sum is the frame data's.
			frame[frame.Length - 1] = (byte)(0xFF - (SumFrameData(frame) & 0xFF));

			CommonData data = new CommonData();
			data.Format = emViewFormat.Hex;
			data.Content = frame;
			return data;
		}

		/// <summary>
		/// Example: "13A200" gives "13 A2 00" and "1A2" gives "01 A2".
		/// </summary>
		public static string GetFormatedHexString(string hex)
		{
			hex = hex.Replace(" ", string.Empty).ToUpper();
			if (hex.Length % 2 == 1)
			{
				hex = "0" + hex;
			}
			StringBuilder retValue = new StringBuilder();
			for (int i = 0; i < hex.Length; i += 2)
			{
				retValue.Append(i == 0 ? "" : " ").Append(hex, i, 2);
			}
			return retValue.ToString();
		}

		/// <summary>
		/// The BD code as 4 bytes, e.g. Baud9600 gives "00 00 00 03".
		/// </summary>
		public static string GetFormatedHexString(XBee.emBaudrate baudrate)
		{
			return GetFormatedHexString(((int)baudrate).ToString("X8"));
		}

		/// <summary>
		/// Example: "AB" gives "41 42".
		/// </summary>
		public static string GetASCIICodeString(string text)
		{
			StringBuilder retValue = new StringBuilder();
			foreach (byte b in HelpFunction.GetISO8859Encoding().GetBytes(text))
			{
				retValue.AppendFormat(retValue.Length == 0 ? "{0:X2}" : " {0:X2}", b);
			}
			return retValue.ToString();
		}
	}

	public class ATCommandResponseInfo
	{
		public string Command = string.Empty;
		public byte[] Parameters = new byte[0];
	}

	/// <summary>
	/// Reads one whole frame as GetValidData returns it.
	/// </summary>
	public class APIDataParser
	{
		private byte[] mFrame;

		public APIDataParser(byte[] frame)
		{
			mFrame = frame;
		}

		public bool Valid
		{
			get
			{
				return mFrame != null && mFrame.Length >= 5 && mFrame[0] == ZigBeeHelpFunc.START_DELIMITER
					&& ((mFrame[1] << 8) | mFrame[2]) == mFrame.Length - 4 && ZigBeeHelpFunc.IsChecksumValid(mFrame);
			}
		}

		/// <summary>
		/// Frame data 0x88, frame ID, two command letters, status, value. Any other frame gives an
		/// empty command.
		/// </summary>
		public ATCommandResponseInfo GetAtCommandResponseInfo()
		{
			ATCommandResponseInfo info = new ATCommandResponseInfo();
			if (mFrame[3] == ZigBeeHelpFunc.API_AT_COMMAND_RESPONSE && mFrame.Length >= 9)
			{
				info.Command = HelpFunction.GetISO8859Encoding().GetString(mFrame, 5, 2);
				info.Parameters = new byte[mFrame.Length - 9];
				System.Array.Copy(mFrame, 8, info.Parameters, 0, info.Parameters.Length);
			}
			return info;
		}
	}
}
