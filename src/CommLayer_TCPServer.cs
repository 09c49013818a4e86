using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZigBeeOp
{
	/// <summary>
	/// TCP server link on NetData.LocalPort that takes one client. The link is Connected once the
	/// client arrives and goes Disconnected when that client leaves; the server then stops listening.
	/// </summary>
	internal class CommLayer_TCPServer : CommLayerBase
	{
		private const int JOIN_TIMEOUT = 2000;

		private readonly object			mLock = new object();
		private TcpListener				mListener;
		private TcpClient				mClient;
		private volatile NetworkStream	mStream;
		private Thread					mThread;
		private bool					mRunning;

		public override void OpenWithPara(LinkData data)
		{
			mLinkData = data;
			Open();
		}

		public override void Open()
		{
			NetData data = (NetData)mLinkData;

			mListener = new TcpListener(IPAddress.Any, data.LocalPort);
			mListener.Start();

			mRunning = true;
			mThread = new Thread(new ParameterizedThreadStart(ServerThread));
			mThread.IsBackground = true;
			mThread.Name = "TCP server";
			mThread.Start(mListener);
		}

		public override void Close()
		{
			lock (mLock)
			{
				mRunning = false;
				if (mListener != null)
				{
					mListener.Stop();
				}
				if (mClient != null)
				{
					mClient.Close();
				}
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

		/// <summary>
		/// Throws when no client has connected.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			NetworkStream stream = mStream;
			if (stream == null)
			{
				throw new InvalidOperationException("No TCP client is connected");
			}
			stream.Write(buffer, offset, count);
			mDataSentInfo.AddData(count);
		}

		/// <summary>
		/// Accepts one client, stops listening, then reads the client until it leaves or Close.
		/// </summary>
		private void ServerThread(object obj)
		{
			TcpListener		listener	= (TcpListener)obj;
			TcpClient		client;
			try
			{
				client = listener.AcceptTcpClient();
			}
			catch (Exception)
			{
				// Close stopped the listener.
				return;
			}
			listener.Stop();

			NetworkStream	stream;
			lock (mLock)
			{
				if (!mRunning)
				{
					client.Close();
					return;
				}
				client.NoDelay = true;
				stream = client.GetStream();
				mClient = client;
				mStream = stream;
			}
			ChangeLinkStatus(LinkStatus.Connected);

			byte[]			buffer		= new byte[4096];
			while (true)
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
					lock (mLock)
					{
						if (!mRunning)
						{
							return;
						}
						mRunning = false;
						client.Close();
					}
					ChangeLinkStatus(LinkStatus.Disconnected);
					return;
				}

				byte[] data = new byte[count];
				Array.Copy(buffer, data, count);
				MyDataReceived(this, new DataReceivedEventArgs(data));
			}
		}
	}
}
