/*
 * CommOpCore owns one communication layer at a time and is the send and receive point for the rest
 * of the program. Open closes any previous layer, builds a new one for the link type and wires its
 * receive, link and line status events to handlers that re-raise them with CommOpCore as sender,
 * then opens it. Sends go out in chunks of at most BLOCK_SIZE bytes, and DataSent reports each
 * chunk. SendData runs short text, hex, decimal and file sends on the calling thread and hands
 * everything else to a new thread guarded by IsSending. The event argument classes carry the data
 * of these events.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ZigBeeOp.Data;

namespace ZigBeeOp
{

	#region DataSentEventArguments

	public class DataSentEventArgs : System.EventArgs
	{
		public byte[] Data;
		
		public DataSentEventArgs(byte[] data)
		{
			this.Data = data;
		}
	}

	#endregion

	#region DataReceivedEventArguments

	public class DataReceivedEventArgs : System.EventArgs
	{
		public byte[] Data;

		public DataReceivedEventArgs(byte[] data)
		{
			this.Data = data;
		}
	}

	public class LinkStatusChangeEventArgs : System.EventArgs
	{
		public LinkStatus Status;
		
		public LinkStatusChangeEventArgs(LinkStatus status)
		{
			Status = status;
		}
	}

	public class LineStatusChangeEventArgs : System.EventArgs
	{
		public string Info;
		
		public LineStatusChangeEventArgs(string info)
		{
			Info = info;
		}
	}


	public class ExceptionEventArgs : System.EventArgs
	{
		public System.Exception Ex;
		
		public ExceptionEventArgs(System.Exception ex)
		{
			Ex = ex;
		}
	}


	#endregion

	public class CommOpCore
	{
		public const int BLOCK_SIZE = 512;
		
		private ICommunicateLayer		mCommLayer;
		/// <summary>
		/// Set by SendData before a background send and cleared by SendDataThread; SendData refuses
		/// new data while it is true.
		/// </summary>
		private bool					mIsSending;
		private bool					mIsWaiting;

		#region Helper functions
		/// <summary>
		/// True when no layer has been created yet, as well as when the layer reports Disconnected.
		/// </summary>
		public bool IsClosed
		{
			get 
			{ 
				bool    retValue = true;
				if (mCommLayer != null)
				{
					retValue = mCommLayer.LinkStatus == LinkStatus.Disconnected;
				}
				return retValue;
			}
		}

		public LinkStatus LinkStatus
		{
			get
			{
				LinkStatus retValue = LinkStatus.Disconnected;
				if (mCommLayer!=null)
				{
					retValue = mCommLayer.LinkStatus;
				}
				return retValue;
			}
		}
		#endregion

		#region Events
		public event SendingStatusChangedHandler SendingStatusChanged;
		public event DataReceivedEventHandler	DataReceived;
		public event DataSentEventHandler		DataSent;
		public event LinkStatusChangedHandler	LinkStatusChanged;
		public event LineStatusChangeHandler	LineStatusChanged;
		#endregion

		#region Is Connected And Send Status
		public bool IsConnected 
		{ 
			get 
			{ 
				bool retValue = false;
				if (mCommLayer != null)
				{
					retValue = mCommLayer.IsConnected;
				}
				return retValue;
			} 
		}

		public bool IsSending
		{
			get { return mIsSending; }
		}

		public bool IsWaiting
		{
			get { return mIsWaiting; }
		}

		private void SetSendingStatus(bool sending)
		{
			mIsSending = sending;
			if (SendingStatusChanged != null)
			{
				SendingStatusChanged(this, new EventArgs());
			}
		}

		private void SetWaitingStatus(bool waiting)
		{
			mIsWaiting = waiting;
		}
		#endregion

		public CommOpCore()
		{
			mCommLayer=null;
		}

		#region Open, Close and OnEvents

		public void Open(LinkData data)
		{
			// Closes any earlier layer before it is replaced.
			Close();

			mCommLayer = CommLayerBase.CreateCommunicateObject(data.Type);
			mCommLayer.DataReceived += new DataReceivedEventHandler(OnDataReceived);
			mCommLayer.LinkStatusChanged += new LinkStatusChangedHandler(OnLinkStatusChanged);
			mCommLayer.LineStatusChanged += new LineStatusChangeHandler(OnLineStatusChanged);

			// An open failure is shown in a message box rather than thrown, so callers get no
			// exception and can check IsConnected afterwards.
			try
			{
				if (mCommLayer != null)
				{
					mCommLayer.OpenWithPara(data);
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("Open Port Error " + ex.Message);
			}
		}
		
		public void Close()
		{
			if (mCommLayer != null)
			{
				mCommLayer.Close();
			}
		}

		public void OnDataReceived(object sender, DataReceivedEventArgs e)
		{
			if(this.DataReceived != null)
			{
				DataReceived(this, e);
			}
		}

		public void OnLinkStatusChanged(object sender, LinkStatusChangeEventArgs e)
		{
			if(this.LinkStatusChanged != null)
			{
				LinkStatusChanged(this, e);
			}
		}

		public void OnLineStatusChanged(object sender, LineStatusChangeEventArgs e)
		{
			if(this.LineStatusChanged != null)
			{
				LineStatusChanged(this, e);
			}
		}
		#endregion

		#region Send And Receive Functions

		/// <summary>
		/// The WaitPeriod wait spins with Sleep(0) and measures elapsed time from the date and time
		/// it started, so a wait crossing midnight ends on time.
		/// </summary>
		public void SendTimeSync(CommonData data)
		{
			try
			{
				if (data.Format == emViewFormat.WaitPeriod)
				{
					bool        WaitOver        = false;
			
					DateTime    startTime       = DateTime.Now;
					double      howLong         = data.WaitInfo.WaitPeriodInMilliSeconds;     // ms 

					WaitOver = false;
					while (!WaitOver)
					{
						if ((DateTime.Now - startTime).TotalMilliseconds > howLong)
						{
							WaitOver = true;
						}
						Thread.Sleep(0);
					}
				}
				else if (data.Format == emViewFormat.WaitTime)
				{
					bool       WaitOver		= false;
					while (!WaitOver)
					{
						// Compares only the time of day and ignores the date, checking every 100
						// ms. At 10:00 with WaitToTime 10:05, it returns shortly after 10:05; with
						// 09:00, it returns after the first check.
						if (DateTime.Now.TimeOfDay > data.WaitInfo.WaitToTime.TimeOfDay)
						{		
							WaitOver = true;
						}
						Thread.Sleep(100);
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

		}

		public void SendDtrRtsSync(CommonData data)
		{
			try
			{
				if (data.Format == emViewFormat.ComStatus)
				{
					System.Text.StringBuilder	strBuilder = new System.Text.StringBuilder();
					// Indeterminate leaves that line as it is. Only checked or unchecked settings
					// are applied and listed in the status text, and no event is raised when none
					// of them is set.
					if (data.DTREnable != CheckState.Indeterminate)
					{
						mCommLayer.SetDtr(data.DTREnable == System.Windows.Forms.CheckState.Checked);
						strBuilder.AppendFormat("DTR Enabled = {0}  ", data.DTREnable == System.Windows.Forms.CheckState.Checked);
					}
					if (data.RTSEnable != CheckState.Indeterminate)
					{
						mCommLayer.SetRts(data.RTSEnable == System.Windows.Forms.CheckState.Checked);
						strBuilder.AppendFormat("RTS Enabled = {0}  ", data.RTSEnable == System.Windows.Forms.CheckState.Checked);
					}
					if (data.BreakStatus != CheckState.Indeterminate)
					{
						mCommLayer.SetBreakStatus(data.BreakStatus == System.Windows.Forms.CheckState.Checked);
						strBuilder.AppendFormat("Break Status = {0}" , data.BreakStatus == System.Windows.Forms.CheckState.Checked);
					}
					string	info = strBuilder.ToString();
					if (LineStatusChanged != null && info != string.Empty)
					{
						LineStatusChanged(this, new LineStatusChangeEventArgs(info));
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

		}

		public void SendFileSync(CommonData data)
		{
			FileStream			fileStream		= null;
			try
			{
				fileStream		= new FileStream(data.Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				// The length taken here bounds the transfer.
				int 				length			= (int)fileStream.Length;
				byte[]              readBytesBuf	= new byte[BLOCK_SIZE];
                
				int                 bytesRead		= 0;
				int                 blockSize		= BLOCK_SIZE;
                
				// With BLOCK_SIZE 512 and a 1200-byte file, blocks of 512, 512 and 176 are sent.
				// Then blockSize becomes 0 and the loop ends; an empty file sends nothing.
				while(blockSize > 0)
				{
					if (bytesRead + blockSize > length)
					{
						blockSize = length - bytesRead;
					}
					if (blockSize > 0)
					{
						fileStream.Read(readBytesBuf, 0, blockSize);
						mCommLayer.Write(readBytesBuf, 0, blockSize);
				
						if (DataSent!=null)
						{
							// A copy is made because readBytesBuf is reused for the next block.
							byte[] sentData = new byte[blockSize];
							Array.Copy(readBytesBuf, sentData, blockSize);
						
							DataSent(this, new DataSentEventArgs(sentData));
						}

						bytesRead		+= blockSize;
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		/// <summary>
		/// An error from the layer's Write is shown in a message box and ends the send without
		/// telling the caller, and DataSent has already been raised for the blocks written.
		/// </summary>
		public void SendDataSync(CommonData data)
		{
			byte[]				sendBuf			= data.Content;
            
			try
			{
				int			bytesSent		= 0;
				int			blockSize		= BLOCK_SIZE;
				// A 1000-byte buffer goes out as 512 then 488 bytes. After that bytesSent equals
				// the length, blockSize drops to 0 and the loop ends.
				while(blockSize > 0)
				{
					if (bytesSent + blockSize > sendBuf.Length)
					{
						blockSize = (sendBuf.Length) - bytesSent;
					}
					if (blockSize > 0)
					{
						mCommLayer.Write(sendBuf, bytesSent, blockSize);
						if (DataSent!=null)
						{
							// Listeners get a separate array holding just this block, not the
							// whole buffer.
							byte[] sentData = new byte[blockSize];
							Array.Copy(sendBuf, bytesSent, sentData, 0, blockSize);
							DataSent(this, new DataSentEventArgs(sentData));
						}
						bytesSent		+= blockSize;
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		public void SendData(CommonData data)
		{
            
			if (IsSending)
			{
				throw new Exception("Can not send data when there are data transfering");
			}

			if (data.Format == emViewFormat.ComStatus)
			{
				SendDtrRtsSync(data);
				return;
			}
			// Text, hex, decimal and file data shorter than BLOCK_SIZE are sent at once on the
			// caller's thread, and IsSending is not set for them. Everything else, including waits
			// and data of BLOCK_SIZE bytes or more, goes to the worker thread.
			if (data.Length > 0 && data.Length < BLOCK_SIZE)
			{
				if (data.Format == emViewFormat.Dec
					|| data.Format == emViewFormat.Hex
					|| data.Format == emViewFormat.Text
					)
				{
					SendDataSync(data);
					return;
				}
				else if (data.Format == emViewFormat.File)
				{
					SendFileSync(data);
					return;
				}
			}

			// IsSending is set before the thread starts, so a second call made at once is refused.
			SetSendingStatus(true);
			Thread thread = new Thread(new ParameterizedThreadStart(SendDataThread));
			thread.Start(data);
		}
		
		/// <summary>
		/// Clears IsSending, which SendData set, when the transfer ends.
		/// </summary>
		private void SendDataThread(object obj)
		{
			CommonData      data = (CommonData)obj;
			// A format not listed here sends nothing but still clears IsSending.
			switch (data.Format)
			{
				case emViewFormat.Text:
				case emViewFormat.Hex:
				case emViewFormat.Dec:
					SendDataSync(data);
					break;
				case emViewFormat.File:
					SendFileSync(data);
					break;
				case emViewFormat.WaitPeriod:
				case emViewFormat.WaitTime:
					SendTimeSync(data);
					break;
				case emViewFormat.ComStatus:
					SendDtrRtsSync(data);
					break;
			}
			SetSendingStatus(false);
		}
		#endregion

		public string GetStatusString()
		{
			string  info = string.Empty;
			if (mCommLayer != null)
			{
				info = mCommLayer.GetStatusString();
			}
			return info;
		}
	}

}//ZigBeeOp
