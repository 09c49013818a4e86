/*
 * Base class for a worker thread that talks to an XBee module in its text AT command mode. Bytes
 * from the serial core are appended to a shared buffer through OnDataReceived. The worker thread
 * pulls carriage-return-terminated lines out of that buffer with ReadLine and WaitForLine.
 * Subclasses set mCore, implement Start, and enter command mode with AssertEnterCommandMode before
 * sending commands. A missing or unexpected reply surfaces as ZBeePropertyException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZigBeeOp.Data;
using System.Collections;

namespace ZigBeeOp.PlugIns
{
    internal abstract class ATCommandThread
    {
        protected CommOpCore mCore;
        protected Thread mThread;
        /// <summary>
        /// Received bytes, boxed one per element. The receiving thread and the worker thread share
        /// it, so every access locks it.
        /// </summary>
        protected ArrayList mDataBuffer = new ArrayList();
        protected ZigBee.XBee mXBee = new ZigBee.XBee();

        public abstract void Start();

        /// <summary>
        /// Deal with the data recieved
        /// </summary>
        /// <param name="data">Recieved data</param>
        public void OnDataReceived(byte[] data)
        {
            lock (mDataBuffer)
            {
                mDataBuffer.AddRange(data);
            }

        }

        /// <summary>
        /// Stop the work thread
        /// </summary>
        public void Stop()
        {
            try
            {
                if (mThread != null && mThread.IsAlive)
                {
                    // A thread that was never started, or has already finished, is left alone;
                    // exceptions from Abort are swallowed.
                    mThread.Abort();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tries "+++" first. If that gets no OK, a plain "AT" probe checks whether the module is
        /// already in command mode; only if that fails too does it wait 5 seconds and try "+++"
        /// once more before throwing.
        /// </summary>
        protected void AssertEnterCommandMode()
        {
            bool ret = EnterCommandMode();
            if (!ret)
            {
                if (this.IsInCommandMode()) return;
                
                Thread.Sleep(5000);
                
                ret = EnterCommandMode();
            }
            if (!ret)
            {
                throw new ZBeePropertyException(); 
            }
        }

        protected bool IsInCommandMode()
        {
            bool ret = false;
            try
            {
                CommonData data = GetCommonDataFromString("AT", true);
                mCore.SendDataSync(data);
                this.AssertReturnOK();
                ret = true;
            }
            catch (ZBeePropertyException)
            {
                ret = false;
            }
            return ret;
        }

        protected bool EnterCommandMode()
        {
            bool ret = false;
            try
            {
                // No carriage return is added to "+++", unlike every AT command.
                CommonData data = GetCommonDataFromString("+++", false);
                mCore.SendDataSync(data);
                this.AssertReturnOK();
                ret = true;
            }
            catch (ZBeePropertyException)
            {
                ret = false;
            }
            return ret;
        }
        protected void AssertReturnOK()
        {
            string receiveData = WaitForLine();
            if (receiveData != "OK")
            {
                throw new ZBeePropertyException(); 
            }
        }

        protected string WaitForLine()
        {
            int timeoutValue = 2000;
            return WaitForLine(timeoutValue);
        }

        /// <summary>
        /// Reads once, then polls every 30 ms until a line arrives or the timeout passes; with no
        /// line it throws ZBeePropertyException.
        /// </summary>
        protected string WaitForLine(int timeoutValue)
        {
            DateTime timeout = DateTime.Now.AddMilliseconds(timeoutValue);
            LineInfo ret = ReadLine();
            while (DateTime.Now < timeout && !ret.Valid)
            {
                ret = ReadLine();
                Thread.Sleep(30);
            }
            if (!ret.Valid)
            {
                throw new ZBeePropertyException();

            }
            return ret.Content;
        }

        protected LineInfo ReadLine()
        {
            LineInfo line = new LineInfo();

            Byte[] dataline = null;
            string tmp = string.Empty;

            //Locate the first "\r" to indicate the end of a line
            lock (mDataBuffer)
            {
                for (int i = 0; i < mDataBuffer.Count; i++)
                {
                    // 0x0D is the carriage return. The line up to and including it is removed from
                    // the buffer and the CR is dropped: buffer "OK\rX" yields "OK" and leaves "X"
                    // for the next call. Bytes with no CR yet stay in the buffer.
                    if ((byte)mDataBuffer[i] == 0x0D)
                    {
                        dataline = new byte[i + 1];
                        mDataBuffer.CopyTo(0, dataline, 0, i + 1);
                        mDataBuffer.RemoveRange(0, i + 1);
                        tmp = HelpFunction.ConvertBytesToString(dataline);
                        line.Content = tmp.Substring(0, tmp.Length - 1);
                        line.Valid = true;
                        break;
                    }
                }
            }
            return line;
        }



        #region Class LineInfo

        public class LineInfo
        {
            /// <summary>
            /// False means no complete line was in the buffer.
            /// </summary>
            public bool Valid;
            public string Content = string.Empty;
        }
        #endregion

        protected CommonData GetCommonDataFromString(string str, bool addCR)
        {
            CommonData data = new CommonData();
            if (addCR)
            {
                str += "\r";
            }
            data.Content = CommonData.GetBytesFromTextString(str, "\r");
            return data;
        }

        private bool CompareString(string str1, string str2)
        {
            str1 = str1.Replace("\r", string.Empty);
            str2 = str2.Replace("\r", string.Empty);
            return str1 == str2;
        }

        private string RemoveCR(string str)
        {
            return str.Replace("\r", string.Empty);
        }
    }

    /// <summary>
    /// Carries no message; it only signals that a reply was missing or wrong.
    /// </summary>
    internal class ZBeePropertyException : Exception
    {
        public ZBeePropertyException()
        {
        }
        
    }
}
