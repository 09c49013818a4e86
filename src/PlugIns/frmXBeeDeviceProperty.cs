/*
 * Dialog that reads and writes an XBee module's settings over the serial link of CommOpCore and
 * shows them in a PropertyGrid. Read starts a reader, and Update and Write To Memory start a
 * writer. The API Mode check box picks the API or AT class, and each start first stops any running
 * worker. Serial bytes reach the workers through OnCommDataReceived, which is subscribed on load
 * and removed on close. Readers report back through OnZigBeeStatusUpdate, which takes the reported
 * XBee and refreshes the grid on the UI thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp.PlugIns
{
    public class frmXBeeDeviceProperty : Form
    {
        private CommOpCore mCore;
        /// <summary>
        /// The object shown in the grid. PropertyGrid edits it in place and the writers receive it,
        /// so Update sends whatever the user changed.
        /// </summary>
        private XBee mXBee = new XBee();
        private ZigBeeOp.PropertyReaderAT mReadPropAT;
        private ZigBeeOp.PropertyWriterAT mWritePropAT;
        private ZigBeeOp.PropertyReaderAPI mReadPropAPI;
        private ZigBeeOp.PropertyWriterAPI mWritePropAPI;
        private ArrayList mDataBuffer = new ArrayList();

        private IContainer components = null;
        private Button btnRead;
        private Button btnUpdate;
        private PropertyGrid propertyGrid1;
        private Button btnWriteMemory;
        private CheckBox chkAPI;

        private delegate void _SafeSetXBee();
        
        public frmXBeeDeviceProperty(CommOpCore core)
        {
            InitializeComponent();
            mCore = core;
        }

        

        #region Form Event Handlers

        private void frmXBeeDeviceProperty_Load(object sender, EventArgs e)
        {
            mCore.DataReceived += new DataReceivedEventHandler(OnCommDataReceived);
        }

        /// <summary>
        /// Raised on a reader's worker thread; SafeSetXBee moves the grid update onto the UI
        /// thread.
        /// </summary>
        private void OnZigBeeStatusUpdate(object sender, XBeeUpdateArgs e)
        {
            mXBee = e.XBee;
            SafeSetXBee();
        }

        /// <summary>
        /// Needs an open port. Any running worker is stopped first so that only one sends commands,
        /// then a new reader of the checked kind starts.
        /// </summary>
        private void InitXBeeObj()
        {
            if (mCore == null)
            {
                return;
            }
            if (mCore.IsClosed)
            {
                MessageBox.Show("Please Open Serial Port!");
                return;
            }
            Stop();

            mDataBuffer.Clear();

            if (!this.chkAPI.Checked)
            {
                mReadPropAT = new ZigBeeOp.PropertyReaderAT(mCore);
                mReadPropAT.OnStatusChange += new EventHandler<XBeeUpdateArgs>(OnZigBeeStatusUpdate);
                mReadPropAT.Start();
            }
            else
            {
                mReadPropAPI = new ZigBeeOp.PropertyReaderAPI(mCore);
                mReadPropAPI.OnStatusChange += new EventHandler<XBeeUpdateArgs>(OnZigBeeStatusUpdate);
                mReadPropAPI.Start();
            }
        }

        /// <summary>
        /// Passes every chunk to each worker that exists, running or not. The API writer is not
        /// fed; it reads no replies.
        /// </summary>
        public void OnCommDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (mReadPropAT != null)
            {
                mReadPropAT.OnDataReceived(e.Data);
            }
            if (mWritePropAT != null)
            {
                mWritePropAT.OnDataReceived(e.Data);
            }
            if (mReadPropAPI != null)
            {
                mReadPropAPI.OnDataReceived(e.Data);
            }

        }
        private void Stop()
        {
            if (mWritePropAPI != null)
            {
                mWritePropAPI.Stop();
            }
            if (mWritePropAT != null)
            {
                mWritePropAT.Stop();
            }
            if (mReadPropAPI != null)
            {
                mReadPropAPI.Stop();
            }
            if (mReadPropAT != null)
            {
                mReadPropAT.Stop();
            }
        }

        private void frmXBeeDeviceProperty_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Stop();
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added on load.
            mCore.DataReceived -= new DataReceivedEventHandler(OnCommDataReceived); 
        }
        #endregion

        #region Methods

        /// <summary>
        /// Off the UI thread it re-posts itself with BeginInvoke, which does not wait, so the
        /// worker thread carries on at once.
        /// </summary>
        private void SafeSetXBee()
        {
            if (this.propertyGrid1.InvokeRequired)
            {
                _SafeSetXBee s = new _SafeSetXBee(this.SafeSetXBee);
                this.BeginInvoke(s);
            }
            else
            {
                this.propertyGrid1.SelectedObject = mXBee;
                // Mono's grid does not redraw when the same object is selected again.
                this.propertyGrid1.Refresh();
            }
        }
        #endregion

        /// <summary>
        /// Wired to the Update button. Writes without saving to memory, and no OnStatusChange
        /// handler is attached to the writer.
        /// </summary>
        private void btnWrite_Click(object sender, EventArgs e)
        {
            if (mCore == null)
            {
                return;
            }
            if (mCore.IsClosed)
            {
                MessageBox.Show("Please Open Serial Port!");
                return;
            }

            this.Stop();

            if (this.chkAPI.Checked)
            {
                mWritePropAPI = new ZigBeeOp.PropertyWriterAPI(mCore, mXBee, false);
                mWritePropAPI.Start();
            }
            else
            {
                mWritePropAT = new ZigBeeOp.PropertyWriterAT(mCore, mXBee, false);
                mWritePropAT.Start();
            }
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            this.InitXBeeObj();
        }

        /// <summary>
        /// Same as Update but passes true, so the settings are also saved with WR.
        /// </summary>
        private void btnWriteMemory_Click(object sender, EventArgs e)
        {
            if (mCore == null)
            {
                return;
            }
            if (mCore.IsClosed)
            {
                MessageBox.Show("Please Open Serial Port!");
                return;
            }

            this.Stop();

            if (this.chkAPI.Checked)
            {
                mWritePropAPI = new ZigBeeOp.PropertyWriterAPI(mCore, mXBee, true);
                mWritePropAPI.Start();
            }
            else
            {
                mWritePropAT = new ZigBeeOp.PropertyWriterAT(mCore, mXBee, true);
                mWritePropAT.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnRead = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.btnWriteMemory = new System.Windows.Forms.Button();
            this.chkAPI = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnRead
            // 
            this.btnRead.Location = new System.Drawing.Point(3, 361);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(75, 23);
            this.btnRead.TabIndex = 0;
            this.btnRead.Text = "Read";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Location = new System.Drawing.Point(128, 361);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 23);
            this.btnUpdate.TabIndex = 0;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnWrite_Click);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Location = new System.Drawing.Point(3, 2);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(349, 329);
            this.propertyGrid1.TabIndex = 1;
            // 
            // btnWriteMemory
            // 
            this.btnWriteMemory.Location = new System.Drawing.Point(242, 361);
            this.btnWriteMemory.Name = "btnWriteMemory";
            this.btnWriteMemory.Size = new System.Drawing.Size(110, 23);
            this.btnWriteMemory.TabIndex = 0;
            this.btnWriteMemory.Text = "Write To Memory";
            this.btnWriteMemory.UseVisualStyleBackColor = true;
            this.btnWriteMemory.Click += new System.EventHandler(this.btnWriteMemory_Click);
            // 
            // chkAPI
            // 
            this.chkAPI.AutoSize = true;
            this.chkAPI.Location = new System.Drawing.Point(5, 338);
            this.chkAPI.Name = "chkAPI";
            this.chkAPI.Size = new System.Drawing.Size(73, 17);
            this.chkAPI.TabIndex = 2;
            this.chkAPI.Text = "API Mode";
            this.chkAPI.UseVisualStyleBackColor = true;
            // 
            // frmXBeeDeviceProperty
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(358, 396);
            this.Controls.Add(this.chkAPI);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.btnWriteMemory);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnRead);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmXBeeDeviceProperty";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "XBee Device Properties";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmXBeeDeviceProperty_FormClosed);
            this.Load += new System.EventHandler(this.frmXBeeDeviceProperty_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Progress stays 0 unless the two-argument constructor is used; only the AT writer uses it,
    /// passing 100 or 0.
    /// </summary>
    internal class XBeeUpdateArgs : EventArgs
    {
        public XBee XBee;
        
        public int Progress;
        
        public XBeeUpdateArgs(XBee bee)
        {
            this.XBee = bee;
        }

        public XBeeUpdateArgs(XBee bee, int progress)
        {
            this.XBee = bee;
            this.Progress = progress;
        }
    }

    internal class CommandExecArgs : EventArgs
    {
        public int Progress;

        public CommandExecArgs(int progress)
        {
            this.Progress = progress;
        }
    }
}
