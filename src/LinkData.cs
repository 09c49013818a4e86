using System.IO.Ports;

namespace ZigBeeOp
{
	/// <summary>
	/// What a link is opened with; the link dialog fills it in.
	/// </summary>
	public abstract class LinkData
	{
		public LinkType Type;

		public abstract string GetStatusString();
	}

	public class PortData : LinkData
	{
		public string PortName = string.Empty;
		public int Baudrate = 9600;
		public StopBits StopBits = StopBits.One;

		public PortData()
		{
			Type = LinkType.ComPort;
		}

		public override string GetStatusString()
		{
			return string.Format("{0} {1}", PortName, Baudrate);
		}
	}

	/// <summary>
	/// TCP client: Host and RemotePort. TCP server: LocalPort. UDP: sends to Host and RemotePort,
	/// listens on LocalPort.
	/// </summary>
	public class NetData : LinkData
	{
		public string Host = "localhost";
		public int RemotePort;
		public int LocalPort;

		public NetData(LinkType type)
		{
			Type = type;
		}

		public override string GetStatusString()
		{
			return string.Format("{0} {1}:{2} local {3}", Type, Host, RemotePort, LocalPort);
		}
	}
}
