/*
 * Writes an XBee module's settings through API command frames on its own thread. ZigBeeHelpFunc
 * turns each value from the supplied XBee into a formatted hex string, or into ASCII codes for the
 * node name, and packs it into an AT command frame. Each frame is sent with a 100 ms pause and a
 * progress report after it, and no response is read. WR is added only when writeToMemory is set,
 * and progress reaches 100 after the sequence finishes or a ZBeePropertyException stops it.
 */
using System;
using ZigBeeOp.ZigBee;
using ZigBeeOp.Data;
using ZigBeeOp.PlugIns;
using System.Threading;

namespace ZigBeeOp
{
	internal class PropertyWriterAPI : APICommandThread
	{
		public event EventHandler<XBeeUpdateArgs> OnStatusChange;
		bool mWriteToMemory;

		public PropertyWriterAPI(CommOpCore core, XBee xbee, bool writeToMemory)
		{
			mCore = core;
			mXBee = xbee;
			mWriteToMemory = writeToMemory;
		}

		public override void Start()
		{
			mThread = new Thread(new ThreadStart(SetProperty));
			mThread.Start();
		}

		private void SetProperty()
		{
			try
			{
				string baudrate = ZigBeeHelpFunc.GetFormatedHexString(mXBee.Baudrate);
                CommonData data = ZigBeeHelpFunc.GetATCommandData("BD", baudrate);
				mCore.SendDataSync(data);
				Thread.Sleep(100);
				UpdateData(15);


				string panID = ZigBeeHelpFunc.GetFormatedHexString(mXBee.PanID);
				data = ZigBeeHelpFunc.GetATCommandData("ID", panID);
				mCore.SendDataSync(data);
				Thread.Sleep(100);
				UpdateData(30);

				string nodeName = ZigBeeHelpFunc.GetASCIICodeString(mXBee.NI);
				// An empty name is sent as a single space, so the NI command still carries a
				// parameter.
				nodeName = nodeName == "" ? " " : nodeName;
				data = ZigBeeHelpFunc.GetATCommandData("NI", nodeName);
				mCore.SendDataSync(data);
				Thread.Sleep(100);
				UpdateData(40);

				string DH = ZigBeeHelpFunc.GetFormatedHexString(mXBee.DH);
				data = ZigBeeHelpFunc.GetATCommandData("DH", DH);
				mCore.SendDataSync(data);
				Thread.Sleep(100);
				UpdateData(50);

				string DL = ZigBeeHelpFunc.GetFormatedHexString(mXBee.DL);
				data = ZigBeeHelpFunc.GetATCommandData("DL", DL);
				mCore.SendDataSync(data);
				Thread.Sleep(100);
				UpdateData(60);

				string MY = ZigBeeHelpFunc.GetFormatedHexString(mXBee.MY);
				data = ZigBeeHelpFunc.GetATCommandData("MY", MY);
				mCore.SendDataSync(data);
				Thread.Sleep(100);
				UpdateData(70);

				if (mWriteToMemory)
				{
					data = ZigBeeHelpFunc.GetATCommandData("WR");
					mCore.SendDataSync(data);
					Thread.Sleep(100);
				}
			}
			catch (ZBeePropertyException)
			{

			}
			UpdateData(100);
		}

		private void UpdateData(int progress)
		{
			if (OnStatusChange != null)
			{
				OnStatusChange(this, new XBeeUpdateArgs(mXBee, progress));
			}
		}
	}
}
