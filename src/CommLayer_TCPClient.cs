using System;
using System.Net.Sockets;
using System.Threading;

namespace ZigBeeOp
{
	/// <summary>
	/// TCP client link to NetData.Host and RemotePort. When the peer closes the connection the link
	/// goes Disconnected.
	/// </summary>
	internal class CommLayer_TCPClient : CommLayerBase
	{
		private const int JOIN_TIMEOUT = 2000;

		private TcpClient				mClient;
		private NetworkStream			mStream;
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

			mClient = new TcpClient(data.Host, data.RemotePort);
			mClient.NoDelay = true;
			mStream = mClient.GetStream();

			mRunning = true;
			mThread = new Thread(new ParameterizedThreadStart(ReadThread));
			mThread.IsBackground = true;
			mThread.Name = "TCP client reader";
			mThread.Start(mClient);

			ChangeLinkStatus(LinkStatus.Connected);
		}

		public override void Close()
		{
			mRunning = false;
			if (mClient != null)
			{
				// Closing the socket ends the reader's blocking Read.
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
			mStream.Write(buffer, offset, count);
			mDataSentInfo.AddData(count);
		}

		/// <summary>
		/// Reads until the peer closes (Read returns 0), an error, or Close.
		/// </summary>
		private void ReadThread(object obj)
		{
			TcpClient		client	= (TcpClient)obj;
			NetworkStream	stream	= client.GetStream();
			byte[]			buffer	= new byte[4096];

			while (mRunning)
			{
				int		count;
				try
				{
					count = stream.Read(buffer, 0, buffer.Length);
				}
				catch (Exception)
				{
					count = 0;
				}

				if (count == 0)
				{
					if (mRunning)
					{
						mRunning = false;
						client.Close();
						ChangeLinkStatus(LinkStatus.Disconnected);
					}
					break;
				}

				byte[] data = new byte[count];
				Array.Copy(buffer, data, count);
				MyDataReceived(this, new DataReceivedEventArgs(data));
			}
		}
	}
}
