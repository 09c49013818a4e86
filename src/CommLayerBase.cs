/*
 * Shared base for the serial, TCP client, TCP server and UDP links, and CreateCommunicateObject
 * picks the subclass from the LinkType and sets ISO-8859-1 encoding on it. A subclass reads
 * through StartReader, whose background loop passes each chunk to MyDataReceived. MyDataReceived
 * counts the chunk in DataRecInfo and raises DataReceived. Going by StopReader's contract, Close
 * clears mRunning and closes the handle before calling StopReader, which ends the reader and
 * reports Disconnected. Link state changes go through ChangeLinkStatus, which stores the status
 * before raising LinkStatusChanged.
 */
using System.Windows.Forms;
using System.Text;
using ZigBeeOp.Data;
using System;
using System.Threading;

namespace ZigBeeOp
{
	/// <summary>
	/// Communication base class
	/// </summary>
	internal abstract class CommLayerBase : ICommunicateLayer
	{
		#region Data Transfer Functions
		public event DataReceivedEventHandler DataReceived;

		#region Open And Close communication
		public abstract void Close();
		public abstract void Write(byte[] buffer, int offset, int count);
		public abstract void Open();
		public abstract void OpenWithPara(LinkData data);
		#endregion
		#endregion

		#region Events

		public event LinkStatusChangedHandler LinkStatusChanged;
		public event LineStatusChangeHandler LineStatusChanged;

		#endregion

        #region static functions
        public static ICommunicateLayer CreateCommunicateObject(LinkType type)
        {
            ICommunicateLayer layer = null;
            switch (type)
            {
                case LinkType.ComPort:
                    layer = new CommLayer_SerialPort();
                    break;
                case LinkType.TCPClient:
                    layer = new CommLayer_TCPClient();
                    break;
                case LinkType.TCPServer:
                    layer = new CommLayer_TCPServer();
                    break;
                case LinkType.UDP:
                    layer = new CommLayer_UDP();
                    break;
            }
            layer.Encoding = HelpFunction.GetISO8859Encoding();
            return layer;
        }
        #endregion

		#region Variance define

		protected LinkData              mLinkData;
        protected DataTransfered        mDataSentInfo;
        protected DataTransfered        mDataRecInfo;
        public byte[]                 mData;
        public Encoding                 mEncoding;
		private LinkStatus              mLinkStatus;
		protected int                    mPacingBetweenBytes=1;
		protected bool					mHasPacingBetweenBytes;
		#endregion
		
		public DataTransfered DataSentInfo
		{
			get { return mDataSentInfo; }
		}

		public DataTransfered DataRecInfo
		{
			get { return mDataRecInfo; }
		}

		#region Constructor
		protected CommLayerBase()
		{
            mDataRecInfo = new DataTransfered();
            mDataSentInfo = new DataTransfered();
		}
		#endregion

		#region status functions
		public virtual bool IsConnected
		{
			get { return LinkStatus == LinkStatus.Connected; }
		}

		public virtual LinkStatus LinkStatus
		{
			get { return mLinkStatus; }
		}

		/// <summary>
		/// The status is stored before the event fires, so handlers reading LinkStatus or
		/// IsConnected already see the new value.
		/// </summary>
		public void ChangeLinkStatus(LinkStatus newStatus)
		{
			mLinkStatus = newStatus;
			if (LinkStatusChanged != null)
			{
				LinkStatusChanged(this, new LinkStatusChangeEventArgs(newStatus));
			}
		}

		public void OnLineStatusChanged(object sender, LineStatusChangeEventArgs e)
		{
			if (LineStatusChanged != null)
			{
				LineStatusChanged(sender, e);
			}
		}

        /// <summary>
        /// Each received chunk adds one to TotalTimes and its length to TotalBytes before listeners
        /// see it, and these totals feed the Recv figures of GetStatusString.
        /// </summary>
        public void MyDataReceived(object sender, DataReceivedEventArgs e)
        {
            mDataRecInfo.AddData(e.Data.Length);
            DataReceived(sender, e);
        }
		#endregion

        public virtual Encoding Encoding
        {
            get { return mEncoding; }
            set { mEncoding = value; }
        }

		public virtual string GetStatusString()
		{
			// After three reads of 120 bytes in all and two writes of 40, the text reads like
			// "Connected | <link text> | Recv:120/3 | Send: 40/2".
			return string.Format("{0} | {1} | Recv:{2}/{3} | Send: {4}/{5}", LinkStatus,mLinkData.GetStatusString(),DataRecInfo.TotalBytes,DataRecInfo.TotalTimes,DataSentInfo.TotalBytes,DataSentInfo.TotalTimes);
		}

		public virtual void SetDtr(bool dtr)
		{
		}

		public virtual void SetRts(bool rts)
		{
		}

		public virtual void SetBreakStatus(bool breakStatus)
		{
		}

		public bool HasPacingBetweenBytes
		{
			get { return mHasPacingBetweenBytes; }
			set { mHasPacingBetweenBytes = value; }
		}

		public int PacingBetweenBytes
		{
			get { return mPacingBetweenBytes; }
			set { mPacingBetweenBytes = value; }
		}

		#region Reader thread
		private Thread					mReader;
		protected volatile bool			mRunning;

		/// <summary>
		/// Calls read on a background thread and hands on the bytes of each call. No bytes or an
		/// error means the line hung up, which closes the link unless Close came first; a
		/// TimeoutException only lets the loop look for Close.
		/// </summary>
		protected void StartReader(Func<byte[]> read)
		{
			mRunning = true;
			mReader = new Thread(delegate()
			{
				while (mRunning)
				{
					byte[] data;
					try
					{
						data = read();
					}
					catch (TimeoutException)
					{
						continue;
					}
					catch (Exception)
					{
						data = new byte[0];
					}
					if (data.Length == 0)
					{
						// When Close has already cleared mRunning, the empty read or error caused
						// by closing the handle is expected and must not trigger a second Close.
						if (mRunning)
						{
							Close();
						}
						break;
					}
					MyDataReceived(this, new DataReceivedEventArgs(data));
				}
			});
			// A background thread, so a reader still blocked on an open link does not keep the
			// process alive at exit.
			mReader.IsBackground = true;
			mReader.Start();
		}

		/// <summary>
		/// For Close, after mRunning is cleared and the link's handle closed: waits up to 2 s for
		/// the reader (unless Close runs on it) and reports Disconnected once.
		/// </summary>
		protected void StopReader()
		{
			// A thread joining itself would just wait out the 2 s timeout, so the join is skipped
			// when Close runs on the reader.
			if (mReader != null && mReader != Thread.CurrentThread)
			{
				mReader.Join(2000);
			}
			if (LinkStatus != LinkStatus.Disconnected)
			{
				ChangeLinkStatus(LinkStatus.Disconnected);
			}
		}

		/// <summary>
		/// One read of at most 4096 bytes; an empty array when the stream has ended.
		/// </summary>
		protected static byte[] ReadSome(System.IO.Stream stream)
		{
			byte[] buffer = new byte[4096];
			int count = stream.Read(buffer, 0, buffer.Length);
			// Shrinks the buffer to the bytes actually read, so a zero-byte read yields the empty
			// array that the reader loop takes as end of stream.
			Array.Resize(ref buffer, count);
			return buffer;
		}
		#endregion
	}
}
