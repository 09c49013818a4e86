/*
 * Reads an XBee module's settings in AT command mode on its own thread. GetProperty enters command
 * mode, sends each query and stores the reply line in the shared mXBee, raising OnStatusChange
 * with a progress value after each step. It ends by sending ATCN. Any ZBeePropertyException,
 * whether from a timeout or a failed entry into command mode, ends the sequence quietly, and
 * OnProgress(100) fires from finally in every case.
 */
using System;
using ZigBeeOp.Data;
using ZigBeeOp.PlugIns;
using ZigBeeOp.ZigBee;
using System.Threading;

namespace ZigBeeOp
{
	internal class PropertyReaderAT : ATCommandThread
	{
		public event EventHandler<XBeeUpdateArgs> OnStatusChange;
		public event EventHandler<CommandExecArgs> OnProgress;

		public PropertyReaderAT(CommOpCore core)
		{
			mCore = core;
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

		public override void Start()
		{
			mThread= new Thread(new ThreadStart(GetProperty));
			mThread.Start();
		}

		private void GetProperty()
		{
			try
			{
				AssertEnterCommandMode();

				CommonData data= GetCommonDataFromString("ATDH", true);
				mCore.SendDataSync(data);
				// Each reply is read right after its own command, so commands and replies must
				// stay in step. The value stored is the reply text without its carriage return,
				// not a parsed value.
				mXBee.DH = WaitForLine();
				UpdateData(10);

				data = GetCommonDataFromString("ATDL", true);
				mCore.SendDataSync(data);
				mXBee.DL = WaitForLine();
				UpdateData(20);

				data = GetCommonDataFromString("ATBD", true);
				mCore.SendDataSync(data);
				// A reply that is not a decimal code, such as "ERROR" or a rate in hex like "1C200",
				// leaves the baud rate unset and the read carries on.
				string baudrate = WaitForLine();
				int baud;
				if (int.TryParse(baudrate, out baud))
				{
					mXBee.Baudrate = (XBee.emBaudrate)baud;
				}
				UpdateData(30);

				data = GetCommonDataFromString("ATID", true);
				mCore.SendDataSync(data);
				mXBee.PanID = WaitForLine();
				UpdateData(40);

				data = GetCommonDataFromString("ATNI", true);
				mCore.SendDataSync(data);
				mXBee.NI = WaitForLine();
				UpdateData(50);

				data = GetCommonDataFromString("ATVR", true);
				mCore.SendDataSync(data);
				mXBee.FirmwareID = WaitForLine();
				UpdateData(60);

				data = GetCommonDataFromString("ATSH", true);
				mCore.SendDataSync(data);
				mXBee.SH = WaitForLine();
				UpdateData(70);

				data = GetCommonDataFromString("ATSL", true);
				mCore.SendDataSync(data);
				mXBee.SL = WaitForLine();
				UpdateData(80);

				data = GetCommonDataFromString("ATMY", true);
				mCore.SendDataSync(data);
				mXBee.MY = WaitForLine();
				// An ERROR reply to MY, and below to CH, is stored as "----" instead of ending the
				// read.
				if (mXBee.MY == "ERROR")
				{
					mXBee.MY = "----";
				}
				UpdateData(90);

				data = GetCommonDataFromString("ATCH", true);
				mCore.SendDataSync(data);
				mXBee.CH = WaitForLine();
				if (mXBee.CH == "ERROR")
				{
					mXBee.CH = "----";
				}
				UpdateData(100);

				data= GetCommonDataFromString("ATCN", true);
				mCore.SendDataSync(data);
				// Leaves command mode. A reply other than OK lands in the catch, after every field
				// has already been reported.
				AssertReturnOK();
			}
			catch (ZBeePropertyException)
			{
			}
			finally
			{
				if (OnProgress != null)
				{
					OnProgress(this, new CommandExecArgs(100));
				}
			}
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
