using System;
using System.Net;
using System.Net.Sockets;

namespace ZigBeeOp
{
	/// <summary>
	/// UDP link: listens on NetData.LocalPort and sends to Host and RemotePort. It is Connected from
	/// Open until Close or a receive error.
	/// </summary>
	internal class CommLayer_UDP : CommLayerBase
	{
		private UdpClient				mClient;
		private IPEndPoint				mRemote;

		public override void OpenWithPara(LinkData data)
		{
			mLinkData = data;
			Open();
		}

		/// <summary>
		/// Datagrams from any sender are received; empty ones are skipped.
		/// </summary>
		public override void Open()
		{
			NetData data = (NetData)mLinkData;

			mRemote = new IPEndPoint(GetIPv4Address(data.Host), data.RemotePort);
			mClient = new UdpClient(data.LocalPort);
			UdpClient client = mClient;
			IPEndPoint from = null;
			StartReader(delegate()
			{
				byte[] datagram;
				do
				{
					datagram = client.Receive(ref from);
				}
				while (datagram.Length == 0);
				return datagram;
			});

			ChangeLinkStatus(LinkStatus.Connected);
		}

		/// <summary>
		/// Closing the socket ends the reader's blocking Receive.
		/// </summary>
		public override void Close()
		{
			mRunning = false;
			if (mClient != null)
			{
				mClient.Close();
			}
			StopReader();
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
	}
}
