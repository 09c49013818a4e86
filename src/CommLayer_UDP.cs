using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZigBeeOp
{
	/// <summary>
	/// UDP link: listens on NetData.LocalPort and sends to Host and RemotePort. It is Connected from
	/// Open until Close or a receive error.
	/// </summary>
	internal class CommLayer_UDP : CommLayerBase
	{
		private const int JOIN_TIMEOUT = 2000;

		private UdpClient				mClient;
		private IPEndPoint				mRemote;
		private Thread					mThread;
		private volatile bool			mRunning;

		public override void OpenWithPara(LinkData data)
		{
			mLinkData = data;
			Open();
		}

		public override void Open()
		{
			NetData data = (NetData)mLinkData;

			mRemote = new IPEndPoint(GetIPv4Address(data.Host), data.RemotePort);
			mClient = new UdpClient(data.LocalPort);

			mRunning = true;
			mThread = new Thread(new ParameterizedThreadStart(ReadThread));
			mThread.IsBackground = true;
			mThread.Name = "UDP reader";
			mThread.Start(mClient);

			ChangeLinkStatus(LinkStatus.Connected);
		}

		public override void Close()
		{
			mRunning = false;
			if (mClient != null)
			{
				// Closing the socket ends the reader's blocking Receive.
				mClient.Close();
			}
			if (mThread != null && mThread != Thread.CurrentThread)
			{
				mThread.Join(JOIN_TIMEOUT);
			}
			mThread = null;
			if (LinkStatus != LinkStatus.Disconnected)
			{
				ChangeLinkStatus(LinkStatus.Disconnected);
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			byte[] datagram = new byte[count];
			Array.Copy(buffer, offset, datagram, 0, count);
			mClient.Send(datagram, count, mRemote);
			mDataSentInfo.AddData(count);
		}

		/// <summary>
		/// The UdpClient is IPv4, so the host must give an IPv4 address.
		/// </summary>
		private static IPAddress GetIPv4Address(string host)
		{
			foreach (IPAddress address in Dns.GetHostAddresses(host))
			{
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					return address;
				}
			}
			throw new ArgumentException("No IPv4 address for host " + host);
		}

		/// <summary>
		/// Receives datagrams from any sender until Close.
		/// </summary>
		private void ReadThread(object obj)
		{
			UdpClient		client	= (UdpClient)obj;
			IPEndPoint		from	= new IPEndPoint(IPAddress.Any, 0);

			while (mRunning)
			{
				byte[]	data;
				try
				{
					data = client.Receive(ref from);
				}
				catch (Exception ex)
				{
					// On Windows an ICMP port unreachable for an earlier send is reported here as
					// ConnectionReset; keep receiving.
					SocketException sockEx = ex as SocketException;
					if (mRunning && sockEx != null && sockEx.SocketErrorCode == SocketError.ConnectionReset)
					{
						continue;
					}
					if (mRunning)
					{
						mRunning = false;
						client.Close();
						ChangeLinkStatus(LinkStatus.Disconnected);
					}
					break;
				}

				if (data.Length > 0)
				{
					MyDataReceived(this, new DataReceivedEventArgs(data));
				}
			}
		}
	}
}
