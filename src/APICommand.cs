/*
 * Reads XBee module settings over the API frame protocol. A getter sends an AT command frame built
 * by ZigBeeHelpFunc through CommOpCore, then polls the byte buffer that OnDataReceived fills until
 * a parsed AT command response with the same command name arrives. The reply's parameter bytes
 * become a hex string, a big-endian integer or ISO-8859-1 text. mDataBuffer is filled by the
 * receiver and drained by the polling getter, so every access locks it.
 */
using System;
using System.Collections;
using System.Text;
using ZigBeeOp.ZigBee;
using ZigBeeOp.Data;
using ZigBeeOp.PlugIns;

namespace ZigBeeOp
{
	internal class APICommand
	{
		protected CommOpCore			mCore;
		protected ArrayList				mDataBuffer			= new ArrayList();
		protected XBee					mXBee				= new XBee();

		public APICommand()
		{
		}

		public APICommand(CommOpCore core)
		{
			mCore = core;
		}

		public void OnDataReceived(byte[] data)
		{
			lock (mDataBuffer)
			{
				mDataBuffer.AddRange(data);
			}
		}

		/// <summary>
		/// Reply bytes are big-endian; they are reversed for BitConverter, which reads
		/// little-endian here. ToInt32 needs 4 bytes, so a shorter reply is padded with high zero
		/// bytes.
		/// </summary>
		protected int GetIntFromBytes(byte[] data)
		{
			ArrayList list = new ArrayList(data);
			list.Reverse();
			while (list.Count < 4)
			{
				list.Add((byte)0);
			}
			return BitConverter.ToInt32((byte[])list.ToArray(typeof(byte)), 0);
		}

		protected string GetHexString(byte[] data)
		{
			StringBuilder   retValue	= new StringBuilder();
			for(int i = 0;i < data.Length; i++)
			{
				// Two upper-case hex digits per byte: {0x1A, 0x03} gives "1A03".
				retValue.AppendFormat("{0:X2}", data[i]);
			}
			return retValue.ToString();
		}

		/// <summary>
		/// Polls without sleeping for up to 2000 ms, and each pass takes whatever frame
		/// GetValidData extracts from the buffer. Invalid frames and responses to other commands
		/// are passed over. Command names compare case-insensitively, so "dh" matches a "DH" reply.
		/// If no match arrives by the deadline, ZBeePropertyException is thrown.
		/// </summary>
		protected byte[] GetReturnValueAPI(string cmd)
		{
			const int TIMEOUT = 2000;
			
			byte[] retValue = null;           
            byte[] bData = null;

			DateTime deadline = DateTime.Now.AddMilliseconds(TIMEOUT);
			
			lock (mDataBuffer)        
			{
				bData = ZigBeeHelpFunc.GetValidData(mDataBuffer);
			}
			
			while (DateTime.Now < deadline)
			{
				if (bData != null)
				{
					APIDataParser parser = new APIDataParser(bData);
					if (parser.Valid)
					{
						ATCommandResponseInfo info = parser.GetAtCommandResponseInfo();
                        if (cmd.ToUpper() == info.Command.ToUpper())
						{
							retValue = info.Parameters;
							break;
						}
					}
				}
				lock (mDataBuffer)             
				{
					bData = ZigBeeHelpFunc.GetValidData(mDataBuffer);
				}
			}

			if (retValue == null)
			{
				throw new ZBeePropertyException();
			}
			return retValue;
		}

		public string GetHexStringProperty(string cmd)
		{
            CommonData data = ZigBeeHelpFunc.GetATCommandData(cmd);
			mCore.SendDataSync(data);
			return GetHexString(GetReturnValueAPI(cmd));
		}

		public int GetIntProperty(string cmd)
		{
            CommonData data = ZigBeeHelpFunc.GetATCommandData(cmd);
			mCore.SendDataSync(data);
			return GetIntFromBytes(GetReturnValueAPI(cmd));
		}

		public string GetStringProperty(string cmd)
		{
            CommonData data = ZigBeeHelpFunc.GetATCommandData(cmd);
            mCore.SendDataSync(data);
            return System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(GetReturnValueAPI(cmd));
		}
	}
}
