using System;
using System.Net;
using System.Net.Sockets;

namespace ZigBeeOp
{
	/// <summary>
	/// TCP server link on NetData.LocalPort that takes one client. The link is Connected once the
	/// client arrives and goes Disconnected when that client leaves; the server then stops listening.
	/// </summary>
	internal class CommLayer_TCPServer : CommLayerBase
	{
		private readonly object			mLock = new object();
		private TcpListener				mListener;
		private TcpClient				mClient;
		private volatile NetworkStream	mStream;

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
			StartReader(delegate()
			{
				if (mStream == null)
				{
					Accept();
				}
				return ReadSome(mStream);
			});
		}

		/// <summary>
		/// Takes one client and stops listening; throws when Close stopped the listener first.
		/// </summary>
		private void Accept()
		{
			TcpClient client = mListener.AcceptTcpClient();
			mListener.Stop();
			lock (mLock)
			{
				if (!mRunning)
				{
					client.Close();
					throw new ObjectDisposedException("CommLayer_TCPServer");
				}
				client.NoDelay = true;
				mClient = client;
				mStream = client.GetStream();
			}
			ChangeLinkStatus(LinkStatus.Connected);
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
			StopReader();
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
	}
}
