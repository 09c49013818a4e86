using System.Net.Sockets;

namespace ZigBeeOp
{
	/// <summary>
	/// TCP client link to NetData.Host and RemotePort. When the peer closes the connection the link
	/// goes Disconnected.
	/// </summary>
	internal class CommLayer_TCPClient : CommLayerBase
	{
		private TcpClient				mClient;
		private NetworkStream			mStream;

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
			NetworkStream stream = mStream;
			StartReader(() => ReadSome(stream));

			ChangeLinkStatus(LinkStatus.Connected);
		}

		/// <summary>
		/// Closing the socket ends the reader's blocking Read.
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
			mStream.Write(buffer, offset, count);
			mDataSentInfo.AddData(count);
		}
	}
}
