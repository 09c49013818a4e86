using System.IO.Ports;

namespace ZigBeeOp
{
	/// <summary>
	/// Serial port link: 8 data bits, no parity. Mono never raises SerialPort.DataReceived, so a
	/// background thread reads the port.
	/// </summary>
	internal class CommLayer_SerialPort : CommLayerBase
	{
		private const int READ_TIMEOUT = 100;		// ms; how often the reader looks for Close

		private SerialPort				mPort;

		public override void OpenWithPara(LinkData data)
		{
			mLinkData = data;
			Open();
		}

		/// <summary>
		/// Read waits for at least one byte, so 0 means the line hung up (Mono returns 0 at once,
		/// again and again, when the other end of a pty goes away).
		/// </summary>
		public override void Open()
		{
			PortData data = (PortData)mLinkData;

			mPort = new SerialPort(data.PortName, data.Baudrate, Parity.None, 8, data.StopBits);
			mPort.ReadTimeout = READ_TIMEOUT;
			mPort.Open();
			SerialPort port = mPort;
			StartReader(() => ReadSome(port.BaseStream));

			ChangeLinkStatus(LinkStatus.Connected);
		}

		/// <summary>
		/// The reader ends within READ_TIMEOUT; the port is closed after it.
		/// </summary>
		public override void Close()
		{
			mRunning = false;
			StopReader();
			if (mPort != null)
			{
				mPort.Close();
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			mPort.Write(buffer, offset, count);
			mDataSentInfo.AddData(count);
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
