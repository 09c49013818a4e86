/*
 * Worker classes that read or write an XBee module's settings on a thread of their own, either in
 * text AT command mode or in framed API mode. The AT pair build on the line-based command-mode
 * helpers: each command gets one carriage-return-terminated reply, which is either stored in mXBee
 * or required to be OK. The API classes instead pull frames from their byte buffer, parse them,
 * and take the parameters of the AT command response whose name matches. The four concrete classes
 * report through OnStatusChange with mXBee, and the event fires on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using ZigBeeOp.Data;
using ZigBeeOp.ZigBee;
using System.Collections;

namespace ZigBeeOp.PlugIns
{
    /// <summary>
    /// Writes destination, baud rate, PAN ID and node identifier in AT command mode, then leaves
    /// command mode.
    /// </summary>
    internal class PropertyWriterAT : ATCommandThread
    {


        /// <summary>
        /// When true, ATWR is sent before leaving command mode.
        /// </summary>
        private bool mWriteToMemory;
     
        public PropertyWriterAT(CommOpCore core, ZigBee.XBee xbee, bool writeToMemory)
        {
            mCore = core;
            this.mXBee = xbee;
            this.mWriteToMemory = writeToMemory;
        }
        /// <summary>
        /// Returns at once; the outcome arrives only through OnStatusChange. Each call starts a new
        /// thread on the same object.
        /// </summary>
        public override void Start()
        {
            mThread = new Thread(SetProperty);
            mThread.Start();
        }
        public event EventHandler<XBeeUpdateArgs> OnStatusChange;
        
        /// <summary>
        /// Every command must be answered with OK. The first failure jumps to the catch, so the
        /// commands after it, ATCN included, are not sent.
        /// </summary>
        private void SetProperty()
        {
            //Enter command mode
            try
            {
                AssertEnterCommandMode();
                CommonData data = GetCommonDataFromString("ATDH" + mXBee.DH, true);
                mCore.SendDataSync(data);
                AssertReturnOK();
                data = GetCommonDataFromString("ATDL" + mXBee.DL, true);
                mCore.SendDataSync(data);
                AssertReturnOK();


                // The enum's numeric value goes out as decimal text: a value of 3 sends "ATBD3".
                int baud = (int)mXBee.Baudrate;
                
                data = GetCommonDataFromString("ATBD" + baud.ToString(), true);
                mCore.SendDataSync(data);
                AssertReturnOK();
                data = GetCommonDataFromString("ATID" + mXBee.PanID, true);
                mCore.SendDataSync(data);
                AssertReturnOK();
                // An empty name is replaced by a space, because a bare "ATNI" is the form the
                // reader sends to query the name.
                string ni = mXBee.NI == "" ? " " : mXBee.NI;
                data = GetCommonDataFromString("ATNI" + ni, true);
                mCore.SendDataSync(data);
                AssertReturnOK();

                if (this.mWriteToMemory)
                {
                    data = GetCommonDataFromString("ATWR", true);
                    mCore.SendDataSync(data);
                    AssertReturnOK();
                }
                // ATCN leaves command mode; its OK is checked like the rest.
                data = GetCommonDataFromString("ATCN", true);
                mCore.SendDataSync(data);
                AssertReturnOK();
                // The status update ends the write: progress 100 when every step answered OK, 0
                // when one failed.
                this.UpdateData(100);
            }
            catch (ZBeePropertyException)
            {
                this.UpdateData(0);
            }
        }

        /// <summary>
        /// Progress is passed along unchanged; listeners get the same mXBee object after either
        /// outcome.
        /// </summary>
        private void UpdateData(int progress)
        {
            if (OnStatusChange != null)
            {
                OnStatusChange(this, new XBeeUpdateArgs(mXBee, progress));
            }

        }

        

    }

    /// <summary>
    /// Reads each setting in AT command mode and raises OnStatusChange after every value it stores.
    /// </summary>
    internal class PropertyReaderAT : ATCommandThread
    {
        public event EventHandler<XBeeUpdateArgs> OnStatusChange;

        public PropertyReaderAT(CommOpCore core)
        {
            mCore = core;
            
        }

            /// <summary>
            /// Same steps as the inherited Stop; this one is reached when the caller's reference is
            /// typed as PropertyReaderAT.
            /// </summary>
            public void Stop()
            {
                try
                {
                    if (mThread != null && mThread.IsAlive)
                    {
                        mThread.Abort();
                    }
                }
                catch
                {
                }
            }

        public override void Start()
        {
            mThread = new Thread(GetProperty);
            mThread.Start();
        }   

        /// <summary>
        /// Each reply line is stored as received, with no OK check. A failure anywhere ends the
        /// read quietly: values read so far stay in mXBee and no further event is raised.
        /// </summary>
        private void GetProperty()
        {
            //Enter command mode
            try
            {
                AssertEnterCommandMode();
                CommonData data = GetCommonDataFromString("ATDH", true);
                mCore.SendDataSync(data);
                mXBee.DH = WaitForLine();
                this.UpdateData();
                data = GetCommonDataFromString("ATDL", true);
                mCore.SendDataSync(data);
                mXBee.DL = WaitForLine();
                this.UpdateData();

                
                data = GetCommonDataFromString("ATBD", true);
                mCore.SendDataSync(data);
                string strBaud = this.WaitForLine();

                // A reply that is not a decimal code, such as "ERROR" or a rate in hex like "1C200",
                // leaves the baud rate unset and the read carries on.
                int baud;
                if (int.TryParse(strBaud, out baud))
                {
                    mXBee.Baudrate = (XBee.emBaudrate)baud;
                }
                this.UpdateData();
                
                
                data = GetCommonDataFromString("ATID", true);
                mCore.SendDataSync(data);
                mXBee.PanID = WaitForLine();
                this.UpdateData();
                
                
                data = GetCommonDataFromString("ATNI", true);
                mCore.SendDataSync(data);
                mXBee.NI = WaitForLine();
                this.UpdateData();
               

                data = GetCommonDataFromString("ATVR", true);
                mCore.SendDataSync(data);
                mXBee.FirmwareID = WaitForLine();
                this.UpdateData();
            

                
                data = GetCommonDataFromString("ATSH", true);
                mCore.SendDataSync(data);
                mXBee.SH = WaitForLine();
                this.UpdateData();
              
                data = GetCommonDataFromString("ATSL", true);
                mCore.SendDataSync(data);
                mXBee.SL = WaitForLine();
                this.UpdateData();
               
                data = GetCommonDataFromString("ATMY", true);
                mCore.SendDataSync(data);
                mXBee.MY = WaitForLine();
                this.UpdateData();
                
                // The final ATCN must answer OK; if it does not, the exception is swallowed like
                // any other.
                data = GetCommonDataFromString("ATCN", true);
                mCore.SendDataSync(data);
                this.AssertReturnOK();

            }
            catch (ZBeePropertyException)
            {
            }
        }
        

        private void UpdateData()
        {
            if (OnStatusChange != null)
            {
                OnStatusChange(this, new XBeeUpdateArgs(mXBee));
            }

        }


    }




    /// <summary>
    /// Same buffer and thread handling as ATCommandThread, but replies arrive as API frames and are
    /// matched to commands by name.
    /// </summary>
    internal abstract class APICommandThread
    {
        protected CommOpCore mCore;
        protected Thread mThread;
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
                    mThread.Abort();
                }
            }
            catch
            {
            }
        }

        #region tools not API
        /// <summary>
        /// Reply bytes arrive most-significant first; reversing them gives the little-endian order
        /// BitConverter expects. Example: {0x00,0x00,0x00,0x03} gives 3. A shorter reply is padded
        /// with high zero bytes, so {0x03} gives 3 too.
        /// </summary>
        protected int GetIntFromBytes(byte[] data)
        {
            ArrayList lstData = new ArrayList(data);
            lstData.Reverse();
            while (lstData.Count < 4)
            {
                lstData.Add((byte)0);
            }
            return BitConverter.ToInt32((byte[])lstData.ToArray(typeof(byte)), 0);
        }
        /// <summary>
        /// Each byte becomes two hex digits, and the whole is parsed as one int and printed again,
        /// which strips leading zeros: {0x00,0x1A} gives "001A", then 26, then "1A". Four bytes
        /// with the top bit set print as eight digits through the negative int; more than four
        /// bytes overflow Convert.ToInt32.
        /// </summary>
        protected string GetHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.AppendFormat("{0:X2}", data[i]);
            }
            int intTmp = System.Convert.ToInt32(sb.ToString(), 16);
            return intTmp.ToString("X");
        }

        /// <summary>
        /// Polls the buffer for up to 2 seconds without sleeping, taking one frame per pass when
        /// GetValidData finds one. Frames that fail to parse, or whose command is null or differs
        /// from cmd ignoring case, are passed over. The first match returns its parameter bytes; no
        /// match within the timeout throws ZBeePropertyException.
        /// </summary>
        protected byte[] GetReturnValueAPI(string cmd)
        {
            byte[] ret = null;
            byte[] frame = null;
            int timeoutValue = 2000;
            DateTime timeout = DateTime.Now.AddMilliseconds(timeoutValue);
            lock (mDataBuffer)
            {
                frame = ZigBeeHelpFunc.GetValidData(mDataBuffer);
            }
            while (DateTime.Now < timeout)
            {
                if (frame != null)
                {
                    APIDataParser parser = new APIDataParser(frame);
                    if (parser.Valid)
                    {
                        ATCommandResponseInfo atResponse = parser.GetAtCommandResponseInfo();
                        if (atResponse.Command != null &&
                            cmd.ToUpper() == atResponse.Command.ToUpper())
                        {
                            ret = atResponse.Parameters;
                            break;
                        }
                    }
                }
                lock (mDataBuffer)
                {
                    frame = ZigBeeHelpFunc.GetValidData(mDataBuffer);
                }
            }
            if (ret == null)
            {
                throw new ZBeePropertyException();
            }
            return ret;
        }

        /// <summary>
        /// The command is sent before the buffer is read. Replies left over from earlier commands
        /// are skipped by the name match.
        /// </summary>
        protected string GetHexStringProperty(string cmd)
        {
            CommonData data = ZigBeeHelpFunc.GetATCommandData(cmd);
            mCore.SendDataSync(data);
            return GetHexString(GetReturnValueAPI(cmd));
        }

        protected int GetIntProperty(string cmd)
        {
            CommonData data = ZigBeeHelpFunc.GetATCommandData(cmd);
            mCore.SendDataSync(data);
            return GetIntFromBytes(GetReturnValueAPI(cmd));
        }

        protected string GetStringProperty(string cmd)
        {
            CommonData data = ZigBeeHelpFunc.GetATCommandData(cmd);
            mCore.SendDataSync(data);
            // ISO-8859-1 maps each byte to the character with the same code, so every byte of the
            // name comes back as one character.
            return System.Text.Encoding.GetEncoding("iso-8859-1").GetString(GetReturnValueAPI(cmd));
        }

        #endregion

    }

    internal class PropertyReaderAPI : APICommandThread
    {
        public event EventHandler<XBeeUpdateArgs> OnStatusChange;

        public PropertyReaderAPI(CommOpCore core)
        {
            mCore = core;

        }

        public override void Start()
        {
            mThread = new Thread(GetProperty);
            mThread.Start();
        }

        /// <summary>
        /// Reads in the listed order and raises an event after each value. A ZBeePropertyException
        /// stops it quietly, leaving earlier values in mXBee.
        /// </summary>
        private void GetProperty()
        {
            //ATDH, ATDL, ATBD, ATID, ATSH, ATSL, ATMY, ATVR, ATNI
            try
            {
                mXBee.DH = GetHexStringProperty("DH");
                this.UpdateData();

                mXBee.DL = GetHexStringProperty("DL");
                this.UpdateData();

                // The reply bytes become an int that is cast to the baud rate enum unchecked, so
                // any code the module reports is stored.
                mXBee.Baudrate = (XBee.emBaudrate)GetIntProperty("BD");
                this.UpdateData();


                mXBee.PanID = GetHexStringProperty("ID");
                this.UpdateData();

                mXBee.SH = GetHexStringProperty("SH");
                this.UpdateData();

                mXBee.SL = GetHexStringProperty("SL");
                this.UpdateData();

                mXBee.MY = GetHexStringProperty("MY");
                this.UpdateData();

                mXBee.FirmwareID = GetHexStringProperty("VR");
                this.UpdateData();

                mXBee.NI = GetStringProperty("NI");
                this.UpdateData();

            }
            catch (ZBeePropertyException)
            {
            }
        }

        private void UpdateData()
        {
            if (OnStatusChange != null)
            {
                OnStatusChange(this, new XBeeUpdateArgs(mXBee));
            }

        }

    }
    /// <summary>
    /// Writes the settings as API command frames without reading any replies.
    /// </summary>
    internal class PropertyWriterAPI : APICommandThread
    {
        private bool mWriteToMemory;

        public PropertyWriterAPI(CommOpCore core, ZigBee.XBee xbee, bool writeToMemory)
        {
            mCore = core;
            this.mXBee = xbee;
            this.mWriteToMemory = writeToMemory;
        }
        public override void Start()
        {
            mThread = new Thread(SetProperty);
            mThread.Start();
        }
        public event EventHandler<XBeeUpdateArgs> OnStatusChange;

        /// <summary>
        /// Sends BD, ID, NI, DH, DL and, if mWriteToMemory is set, WR, pausing 100 ms after each
        /// one instead of waiting for an answer.
        /// </summary>
        private void SetProperty()
        {
            try
            {

                string baud = ZigBeeHelpFunc.GetFormatedHexString(mXBee.Baudrate);
                CommonData data = ZigBeeHelpFunc.GetATCommandData("BD", baud);
                mCore.SendDataSync(data);
                Thread.Sleep(100);
                string panid = ZigBeeHelpFunc.GetFormatedHexString(mXBee.PanID);
                data = ZigBeeHelpFunc.GetATCommandData("ID", panid);
                mCore.SendDataSync(data);
                Thread.Sleep(100);

                string ni = ZigBeeHelpFunc.GetASCIICodeString(mXBee.NI);
                // An empty result is sent as a space, the same rule the AT writer uses.
                ni = ni == "" ? " " : ni;
                data = ZigBeeHelpFunc.GetATCommandData("NI", ni);
                mCore.SendDataSync(data);
                Thread.Sleep(100);

                string dh = ZigBeeHelpFunc.GetFormatedHexString(mXBee.DH);
                data = ZigBeeHelpFunc.GetATCommandData("DH", dh);
                mCore.SendDataSync(data);
                Thread.Sleep(100);
                string dl = ZigBeeHelpFunc.GetFormatedHexString(mXBee.DL);
                data = ZigBeeHelpFunc.GetATCommandData("DL", dl);
                mCore.SendDataSync(data);
                Thread.Sleep(100);

                if (this.mWriteToMemory)
                {
                    data = ZigBeeHelpFunc.GetATCommandData("WR");
                    mCore.SendDataSync(data);
                    Thread.Sleep(100);
                }


            }
            catch (ZBeePropertyException)
            {
            }
            // Sits outside the try, so one event fires whether the sends finished or a
            // ZBeePropertyException cut them short.
            this.UpdateData();

        }



        private void UpdateData()
        {
            if (OnStatusChange != null)
            {
                OnStatusChange(this, new XBeeUpdateArgs(mXBee));
            }

        }

    }
}
