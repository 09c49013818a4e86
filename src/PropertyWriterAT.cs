/*
 * Writes an XBee module's settings in AT command mode on its own thread. SetProperty enters
 * command mode and sends each setting as an AT command with its value appended as text, waiting
 * for OK before sending the next. The baud rate is sent as its numeric enum code. ATWR is sent
 * when writeToMemory is set, then ATCN leaves command mode. A failed step ends the sequence
 * through ZBeePropertyException.
 */
using System;
using ZigBeeOp.Data;
using ZigBeeOp.PlugIns;
using ZigBeeOp.ZigBee;
using System.Threading;

namespace ZigBeeOp
{
	internal class PropertyWriterAT : ATCommandThread
	{
		public event EventHandler<XBeeUpdateArgs> OnStatusChange;
		public event EventHandler<CommandExecArgs> OnProgress;
		bool                mWriteToMemory;

		public PropertyWriterAT(CommOpCore core, XBee xbee, bool writeToMemory)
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
				AssertEnterCommandMode();

				CommonData data = GetCommonDataFromString("ATDH" + mXBee.DH, true);
				mCore.SendDataSync(data);
				AssertReturnOK();
				UpdateData(10);

				data = GetCommonDataFromString("ATDL" + mXBee.DL, true);
				mCore.SendDataSync(data);
				AssertReturnOK();
				UpdateData(20);

				int baudrate = (int)mXBee.Baudrate;
				data = GetCommonDataFromString("ATBD" + baudrate.ToString(), true);
				mCore.SendDataSync(data);
				AssertReturnOK();
				UpdateData(30);

				data = GetCommonDataFromString("ATID" + mXBee.PanID, true);
				mCore.SendDataSync(data);
				AssertReturnOK();
				UpdateData(40);

				data = GetCommonDataFromString("ATMY" + mXBee.MY, true);
				mCore.SendDataSync(data);
				// Any reply line to ATMY is accepted; only a timeout, thrown by WaitForLine, stops
				// the sequence here.
				if (WaitForLine() != "OK")
				{
					//see no network error
				}
				UpdateData(50);

				// An empty name becomes a space, so the command is not a bare ATNI, which the
				// reader uses as a query.
				string nodeName = mXBee.NI == "" ? " " : mXBee.NI;
				data = GetCommonDataFromString("ATNI" + nodeName, true);
				mCore.SendDataSync(data);
				AssertReturnOK();
				UpdateData(60);
						
				if (mWriteToMemory)
				{
					data= GetCommonDataFromString("ATWR", true);
					mCore.SendDataSync(data);
					AssertReturnOK();
				}

				data= GetCommonDataFromString("ATCN", true);
				mCore.SendDataSync(data);
				AssertReturnOK();
				UpdateData(80);

			}
			catch (ZBeePropertyException)
			{
				return;
			}
			finally
			{
				if (OnProgress != null)
				{
					OnProgress(this, new CommandExecArgs(100));
				}
			}
			// Reached only on success, after OnProgress has reported the end; a failed step leaves
			// the last status below 100.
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
