/*
 * Base for workers that talk to an XBee module in transparent AT command mode over CommOpCore.
 * Received bytes are appended to mDataBuffer under a lock. ReadLine removes one
 * carriage-return-terminated reply at a time from the front of that buffer, so replies are
 * consumed in arrival order. Subclasses enter command mode with AssertEnterCommandMode, send each
 * command with GetCommonDataFromString and SendDataSync, then read its reply with WaitForLine or
 * AssertReturnOK. Both throw ZBeePropertyException on a timeout, and AssertReturnOK also throws on
 * any reply other than OK.
 */
using System;
using System.Collections;
using ZigBeeOp.ZigBee;
using System.Threading;
using ZigBeeOp.Data;
using ZigBeeOp.PlugIns;
using System.Management;

namespace ZigBeeOp
{
	internal abstract class ATCommandThread
	{
		protected ArrayList mDataBuffer = new ArrayList();
		protected CommOpCore mCore;
		protected XBee mXBee = new XBee();
		protected Thread mThread;

		public abstract void Start();

		public void OnDataReceived(byte[] data)
		{
			lock (mDataBuffer)
			{
				mDataBuffer.AddRange(data);
			}
		}

		public void Stop()
		{
			try
			{
				if (mThread != null && mThread.IsAlive)
				{
					mThread.Abort();
				}
			}
			catch { }
		}

		/// <summary>
		/// Tries "+++" once. On failure it probes with "AT" in case the module is already in
		/// command mode; otherwise it waits 5 s and retries "+++" once before throwing
		/// ZBeePropertyException.
		/// </summary>
		protected void AssertEnterCommandMode()
		{
			bool  enterOk = EnterCommandMode();

			if (!enterOk)
			{
				if (this.IsInCommandMode())
				{
					return;
				}
				Thread.Sleep(5000);
				enterOk = EnterCommandMode();
			}
			if (!enterOk)
			{
				throw new ZBeePropertyException();
			}
		}

		protected bool IsInCommandMode()
		{
			bool inCommandMode = false;
			try
			{
				CommonData  data = GetCommonDataFromString("AT", true);
				mCore.SendDataSync(data);
				AssertReturnOK();
				inCommandMode = true;
			}
			catch (ZBeePropertyException)
			{
				inCommandMode = false;
			}
			return inCommandMode;
		}

		protected bool EnterCommandMode()
		{
			bool enterOk = false;
			try
			{
				// The escape sequence goes out without a trailing carriage return, unlike ordinary
				// commands.
				CommonData  data = GetCommonDataFromString("+++", false);
				mCore.SendDataSync(data);
				AssertReturnOK();
				enterOk = true;
			}
			catch (ZBeePropertyException)
			{
				enterOk = false;
			}
			return enterOk;
		}


		protected void AssertReturnOK()
		{
			if (WaitForLine() != "OK")
			{
				throw new ZBeePropertyException();
			}
		}

		protected string WaitForLine()
		{
			int  TIMEOUT = 2000;

			return WaitForLine(TIMEOUT);
		}


		protected string WaitForLine(int timeoutValue)
		{
			DateTime deadline = DateTime.Now.AddMilliseconds(timeoutValue);
			LineInfo info = ReadLine();

			// Checks at least once even with a zero timeout, then rechecks every 30 ms until a
			// full line arrives or the deadline passes.
			while ((DateTime.Now < deadline) && !info.Valid)
			{
				info = ReadLine();
				Thread.Sleep(30);
			}

			if (!info.Valid)
			{
				throw new ZBeePropertyException();
			}
			return info.Content;
		}

		public class LineInfo
		{
			public bool   Valid = false;
			public string Content = string.Empty;
		}
		
		protected LineInfo ReadLine()
		{
			LineInfo info = new LineInfo();
			byte[] bytes = null;
			string strData = string.Empty;
			lock (mDataBuffer)        
			{
				for (int i = 0; i < mDataBuffer.Count; i++)
				{
					if ((byte)mDataBuffer[i] == 0x0D)
					{
						//0x0D
						bytes = new byte[i + 1];
						mDataBuffer.CopyTo(0, bytes, 0, i + 1);
						mDataBuffer.RemoveRange(0, i + 1);
						strData = HelpFunction.ConvertBytesToString(bytes);
						// Drops the trailing carriage return, so a reply of "OK\r" yields "OK".
						info.Content = strData.Substring(0, strData.Length - 1);
						info.Valid = true;
						break;
					}					
				}
			}
			return info;
		}

		protected CommonData GetCommonDataFromString(string str, bool addCR)
		{
			CommonData data = new CommonData();
			if (addCR)
			{
				str += "\r";
			}
			data.Content = CommonData.GetBytesFromTextString(str, "\r");
			return data;
		}

		private bool CompareString(string str1, string str2)
		{
			str1 = str1.Replace("\r", string.Empty);
			str2 = str2.Replace("\r", string.Empty);
			return (str1 == str2);
		}

		private string RemoveCR(string str)
		{
			return str.Replace("\r", string.Empty);
		}
	}
}
