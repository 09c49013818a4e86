using System.Text;

namespace ZigBeeOp
{
	public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
	public delegate void DataSentEventHandler(object sender, DataSentEventArgs e);
	public delegate void LinkStatusChangedHandler(object sender, LinkStatusChangeEventArgs e);
	public delegate void LineStatusChangeHandler(object sender, LineStatusChangeEventArgs e);
	public delegate void SendingStatusChangedHandler(object sender, System.EventArgs e);

	public enum LinkType
	{
		ComPort,
		TCPClient,
		TCPServer,
		UDP,
	}

	public enum LinkStatus
	{
		Disconnected,
		Connected,
	}

	/// <summary>
	/// One link to the module: a serial port, a TCP client or server, or UDP.
	/// </summary>
	public interface ICommunicateLayer
	{
		event DataReceivedEventHandler DataReceived;
		event LinkStatusChangedHandler LinkStatusChanged;
		event LineStatusChangeHandler LineStatusChanged;

		void OpenWithPara(LinkData data);
		void Close();
		void Write(byte[] buffer, int offset, int count);

		LinkStatus LinkStatus { get; }
		bool IsConnected { get; }
		Encoding Encoding { get; set; }
		string GetStatusString();

		void SetDtr(bool dtr);
		void SetRts(bool rts);
		void SetBreakStatus(bool breakStatus);
	}
}
