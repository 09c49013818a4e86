/*
 * APICommandThread adds a worker thread and Start and Stop to the API command helpers.
 * PropertyReaderAPI uses it to read an XBee module's settings through API frames. GetProperty
 * queries each field in turn with GetHexStringProperty, GetIntProperty or GetStringProperty,
 * stores the result in mXBee and raises OnStatusChange with rising progress.
 */
using System;
using System.Threading;
using ZigBeeOp.ZigBee;
using ZigBeeOp.Data;
using ZigBeeOp.PlugIns;

namespace ZigBeeOp
{
	internal abstract class APICommandThread:APICommand
	{
		protected Thread                mThread;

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
	}

	internal class PropertyReaderAPI : APICommandThread
	{
		public event EventHandler<XBeeUpdateArgs> OnStatusChange;
		public event EventHandler<CommandExecArgs> OnProgress;

		public PropertyReaderAPI(CommOpCore core)
		{
			mCore = core;
		}

		public override void Start()
		{
			mThread = new Thread(new ThreadStart(GetProperty));
			mThread.Start();
		}

		/// <summary>
		/// A timeout on any field ends the read without reaching 100, but OnProgress(100) still
		/// fires from finally.
		/// </summary>
		private void GetProperty()
		{
			try
			{
				mXBee.DH = GetHexStringProperty("DH");
				UpdateData(10);
				mXBee.DL = GetHexStringProperty("DL");
				UpdateData(20);
				// BD is read as a big-endian integer and cast straight to the baud rate enum, so a
				// code with no named member still gives a value.
				mXBee.Baudrate = (XBee.emBaudrate)GetIntProperty("BD");
				UpdateData(30);
				mXBee.PanID = GetHexStringProperty("ID");
				UpdateData(40);
				mXBee.SH = GetHexStringProperty("SH");
				UpdateData(50);
				mXBee.SL = GetHexStringProperty("SL");
				UpdateData(60);
				mXBee.MY = GetHexStringProperty("MY");
				UpdateData(70);
				mXBee.CH = GetHexStringProperty("CH");
				UpdateData(80);
				mXBee.FirmwareID = GetHexStringProperty("VR");
				UpdateData(90);
				// NI bytes are decoded as ISO-8859-1 text rather than shown as hex, so the node
				// name comes back readable.
				mXBee.NI = GetStringProperty("NI");
				UpdateData(100);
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
