using System;
using System.Threading;
using ZigBeeOp.PlugIns;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp
{
	internal class XBeeSearchArgs : EventArgs
	{
		public ZigBeeInfo Info;

		public XBeeSearchArgs(ZigBeeInfo info)
		{
			Info = info;
		}
	}

	/// <summary>
	/// Node discovery in command mode: ATND answers one record per node, each followed by an empty
	/// line, and one more empty line when discovery is over.
	/// </summary>
	internal class SearchZigBeeAT : ATCommandThread
	{
		// The closing line comes when the discovery time (NT, at most 25.5 s) is over.
		private const int ND_TIMEOUT = 30000;

		public event EventHandler<XBeeSearchArgs> OnStatusChange;
		public event EventHandler OnSearchEnded;

		public SearchZigBeeAT(CommOpCore core)
		{
			mCore = core;
		}

		public override void Start()
		{
			mThread = new Thread(new ThreadStart(Search));
			mThread.Start();
		}

		/// <summary>
		/// OnSearchEnded is raised however the search ends.
		/// </summary>
		private void Search()
		{
			try
			{
				AssertEnterCommandMode();

				mCore.SendDataSync(GetCommonDataFromString("ATND", true));
				string line = WaitForLine(ND_TIMEOUT);
				while (line != string.Empty)
				{
					ZigBeeInfo info = ReadRecord(line);
					WaitForLine();
					if (OnStatusChange != null)
					{
						OnStatusChange(this, new XBeeSearchArgs(info));
					}
					line = WaitForLine(ND_TIMEOUT);
				}

				mCore.SendDataSync(GetCommonDataFromString("ATCN", true));
				AssertReturnOK();
			}
			catch (ZBeePropertyException)
			{
			}
			finally
			{
				if (OnSearchEnded != null)
				{
					OnSearchEnded(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Series 2 record: MY, SH, SL, NI, parent, device type, status, profile ID, manufacturer ID.
		/// </summary>
		protected virtual ZigBeeInfo ReadRecord(string my)
		{
			ZigBeeInfo info = new ZigBeeInfo();
			info.MY = my;
			info.SH = WaitForLine();
			info.SL = WaitForLine();
			info.NI = WaitForLine();
			info.ParentNetworkAddress = WaitForLine();
			info.DeviceType = GetDeviceType(WaitForLine());
			WaitForLine();
			info.ProfileID = WaitForLine();
			info.ManufacturerID = WaitForLine();
			return info;
		}

		/// <summary>
		/// 0 gives "C", 1 "R" and 2 "E".
		/// </summary>
		internal static string GetDeviceType(string code)
		{
			int index = Array.IndexOf(new string[] { "0", "1", "2" }, code);
			return index < 0 ? code : "CRE".Substring(index, 1);
		}
	}

	internal class SearchZigBeeAT_S1 : SearchZigBeeAT
	{
		public SearchZigBeeAT_S1(CommOpCore core) : base(core)
		{
		}

		/// <summary>
		/// Series 1 record: MY, SH, SL, DB (signal strength), NI.
		/// </summary>
		protected override ZigBeeInfo ReadRecord(string my)
		{
			ZigBeeInfo info = new ZigBeeInfo();
			info.MY = my;
			info.SH = WaitForLine();
			info.SL = WaitForLine();
			WaitForLine();
			info.NI = WaitForLine();
			return info;
		}
	}

	/// <summary>
	/// Node discovery in API mode: one ND frame, then one ND response per node until the discovery
	/// time is over.
	/// </summary>
	internal class SearchZigBeeAPI : APICommandThread
	{
		public event EventHandler<XBeeSearchArgs> OnStatusChange;
		public event EventHandler OnSearchEnded;

		public SearchZigBeeAPI(CommOpCore core)
		{
			mCore = core;
		}

		/// <summary>
		/// The default discovery time (NT) on Series 2, 6 s, and a margin.
		/// </summary>
		protected virtual int DiscoveryTime
		{
			get { return 6500; }
		}

		public override void Start()
		{
			mThread = new Thread(new ThreadStart(Search));
			mThread.Start();
		}

		private void Search()
		{
			try
			{
				mCore.SendDataSync(ZigBeeHelpFunc.GetATCommandData("ND"));

				DateTime deadline = DateTime.Now.AddMilliseconds(DiscoveryTime);
				while (DateTime.Now < deadline)
				{
					byte[] frame;
					lock (mDataBuffer)
					{
						frame = ZigBeeHelpFunc.GetValidData(mDataBuffer);
					}
					if (frame == null)
					{
						Thread.Sleep(30);
						continue;
					}
					ATCommandResponseInfo info = new APIDataParser(frame).GetAtCommandResponseInfo();
					if (info.Command == "ND" && info.Parameters.Length > 0 && OnStatusChange != null)
					{
						OnStatusChange(this, new XBeeSearchArgs(ParseRecord(info.Parameters)));
					}
				}
			}
			finally
			{
				if (OnSearchEnded != null)
				{
					OnSearchEnded(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Series 2: MY(2) SH(4) SL(4) NI (ends with 0) parent(2) device type(1) status(1)
		/// profile ID(2) manufacturer ID(2).
		/// </summary>
		protected virtual ZigBeeInfo ParseRecord(byte[] value)
		{
			ZigBeeInfo info = ParseAddresses(value);
			int end = Array.IndexOf(value, (byte)0, 10);
			info.NI = HelpFunction.GetISO8859Encoding().GetString(value, 10, end - 10);
			info.ParentNetworkAddress = GetHexString(Slice(value, end + 1, 2));
			info.DeviceType = SearchZigBeeAT.GetDeviceType(value[end + 3].ToString());
			info.ProfileID = GetHexString(Slice(value, end + 5, 2));
			info.ManufacturerID = GetHexString(Slice(value, end + 7, 2));
			return info;
		}

		/// <summary>
		/// Both series start with MY(2) SH(4) SL(4).
		/// </summary>
		protected ZigBeeInfo ParseAddresses(byte[] value)
		{
			ZigBeeInfo info = new ZigBeeInfo();
			info.MY = GetHexString(Slice(value, 0, 2));
			info.SH = GetHexString(Slice(value, 2, 4));
			info.SL = GetHexString(Slice(value, 6, 4));
			return info;
		}

		protected static byte[] Slice(byte[] data, int offset, int count)
		{
			byte[] retValue = new byte[count];
			Array.Copy(data, offset, retValue, 0, count);
			return retValue;
		}
	}

	internal class SearchZigBeeAPI_S1 : SearchZigBeeAPI
	{
		public SearchZigBeeAPI_S1(CommOpCore core) : base(core)
		{
		}

		/// <summary>
		/// The default discovery time on Series 1, 2.5 s, and a margin.
		/// </summary>
		protected override int DiscoveryTime
		{
			get { return 3000; }
		}

		/// <summary>
		/// Series 1: MY(2) SH(4) SL(4) DB(1) NI (ends with 0).
		/// </summary>
		protected override ZigBeeInfo ParseRecord(byte[] value)
		{
			ZigBeeInfo info = ParseAddresses(value);
			int end = Array.IndexOf(value, (byte)0, 11);
			info.NI = HelpFunction.GetISO8859Encoding().GetString(value, 11, end - 11);
			return info;
		}
	}
}
