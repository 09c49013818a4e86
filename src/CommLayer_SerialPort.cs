using System;
using System.IO.Ports;
using System.Threading;

namespace ZigBeeOp
{
	/// <summary>
	/// Serial port link: 8 data bits, no parity. Mono never raises SerialPort.DataReceived, so a
	/// background thread reads the port.
	/// </summary>
	internal class CommLayer_SerialPort : CommLayerBase
	{
		private const int READ_TIMEOUT = 100;		// ms; how often the reader checks for Close
		private const int JOIN_TIMEOUT = 2000;

		private SerialPort				mPort;
		private Thread					mThread;
		private volatile bool			mRunning;

		public override void OpenWithPara(LinkData data)
		{
			mLinkData = data;
			Open();
		}

		public override void Open()
		{
			PortData data = (PortData)mLinkData;

			mPort = new SerialPort(data.PortName, data.Baudrate, Parity.None, 8, data.StopBits);
			mPort.ReadTimeout = READ_TIMEOUT;
			mPort.Open();

			mRunning = true;
			mThread = new Thread(new ParameterizedThreadStart(ReadThread));
			mThread.IsBackground = true;
			mThread.Name = "SerialPort reader";
			mThread.Start(mPort);

			ChangeLinkStatus(LinkStatus.Connected);
		}

		public override void Close()
		{
			mRunning = false;
			if (mThread != null && mThread != Thread.CurrentThread)
			{
				mThread.Join(JOIN_TIMEOUT);
			}
			mThread = null;
			if (mPort != null)
			{
				mPort.Close();
			}
			if (LinkStatus != LinkStatus.Disconnected)
			{
				ChangeLinkStatus(LinkStatus.Disconnected);
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			mPort.Write(buffer, offset, count);
			mDataSentInfo.AddData(count);
		}

		/// <summary>
		/// Reads until Close clears mRunning; a read error or hang-up while running closes the port.
		/// </summary>
		private void ReadThread(object obj)
		{
			SerialPort		port	= (SerialPort)obj;
			byte[]			buffer	= new byte[4096];

			while (mRunning)
			{
				int		count;
				try
				{
					count = port.Read(buffer, 0, buffer.Length);
				}
				catch (TimeoutException)
				{
					continue;
				}
				catch (Exception)
				{
					count = 0;
				}

				// Read waits for at least one byte, so 0 means the line hung up (Mono returns 0 at
				// once, again and again, when the other end of a pty goes away).
				if (count == 0)
				{
					if (mRunning)
					{
						mRunning = false;
						port.Close();
						ChangeLinkStatus(LinkStatus.Disconnected);
					}
					break;
				}

				byte[] data = new byte[count];
				Array.Copy(buffer, data, count);
				MyDataReceived(this, new DataReceivedEventArgs(data));
			}
		}

		public override void SetDtr(bool dtr)
		{
			mPort.DtrEnable = dtr;
		}

		public override void SetRts(bool rts)
		{
			mPort.RtsEnable = rts;
		}

		public override void SetBreakStatus(bool breakStatus)
		{
			mPort.BreakState = breakStatus;
		}
	}
}
