using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace ZigBeeOp
{
	/// <summary>
	/// Link dialog: Data goes in prefilled and, after OK, holds the user's choice as a PortData or a
	/// NetData. Only the fields of the chosen link type are enabled.
	/// </summary>
	public class SelectLinkType : Form
	{
		private static readonly int[] BAUDRATES = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

		private LinkData				mData;
		private StopBits				mStopBits = StopBits.One;

		private Label					lblLinkType;
		private ComboBox				cmbLinkType;
		private Label					lblPortName;
		private ComboBox				cmbPortName;
		private Label					lblBaudrate;
		private ComboBox				cmbBaudrate;
		private Label					lblHost;
		private TextBox					txtHost;
		private Label					lblRemotePort;
		private NumericUpDown			numRemotePort;
		private Label					lblLocalPort;
		private NumericUpDown			numLocalPort;
		private Button					btnOK;
		private Button					btnCancel;

		public SelectLinkType()
		{
			InitializeComponent();

			foreach (LinkType type in Enum.GetValues(typeof(LinkType)))
			{
				cmbLinkType.Items.Add(type);
			}
			cmbPortName.Items.AddRange(SerialPort.GetPortNames());
			foreach (int baudrate in BAUDRATES)
			{
				cmbBaudrate.Items.Add(baudrate);
			}

			Data = new PortData();
		}

		/// <summary>
		/// Setting it fills the fields; after OK it is a new PortData or NetData built from them.
		/// </summary>
		public LinkData Data
		{
			get { return mData; }
			set
			{
				mData = value;

				PortData portData = value as PortData;
				if (portData != null)
				{
					mStopBits = portData.StopBits;
					cmbPortName.Text = portData.PortName;
					if (!cmbBaudrate.Items.Contains(portData.Baudrate))
					{
						cmbBaudrate.Items.Add(portData.Baudrate);
					}
					cmbBaudrate.SelectedItem = portData.Baudrate;
				}

				NetData netData = value as NetData;
				if (netData != null)
				{
					txtHost.Text = netData.Host;
					numRemotePort.Value = netData.RemotePort;
					numLocalPort.Value = netData.LocalPort;
				}

				cmbLinkType.SelectedItem = value.Type;
				UpdateFields();
			}
		}

		private LinkType SelectedType
		{
			get { return (LinkType)cmbLinkType.SelectedItem; }
		}

		private void UpdateFields()
		{
			LinkType type = SelectedType;

			cmbPortName.Enabled = type == LinkType.ComPort;
			cmbBaudrate.Enabled = type == LinkType.ComPort;
			txtHost.Enabled = type == LinkType.TCPClient || type == LinkType.UDP;
			numRemotePort.Enabled = type == LinkType.TCPClient || type == LinkType.UDP;
			numLocalPort.Enabled = type == LinkType.TCPServer || type == LinkType.UDP;
		}

		private void cmbLinkType_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateFields();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			LinkType type = SelectedType;
			if (type == LinkType.ComPort)
			{
				PortData portData = new PortData();
				portData.PortName = cmbPortName.Text.Trim();
				portData.Baudrate = (int)cmbBaudrate.SelectedItem;
				portData.StopBits = mStopBits;
				mData = portData;
			}
			else
			{
				NetData netData = new NetData(type);
				netData.Host = txtHost.Text.Trim();
				netData.RemotePort = (int)numRemotePort.Value;
				netData.LocalPort = (int)numLocalPort.Value;
				mData = netData;
			}

			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			lblLinkType = new Label();
			cmbLinkType = new ComboBox();
			lblPortName = new Label();
			cmbPortName = new ComboBox();
			lblBaudrate = new Label();
			cmbBaudrate = new ComboBox();
			lblHost = new Label();
			txtHost = new TextBox();
			lblRemotePort = new Label();
			numRemotePort = new NumericUpDown();
			lblLocalPort = new Label();
			numLocalPort = new NumericUpDown();
			btnOK = new Button();
			btnCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(numRemotePort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(numLocalPort)).BeginInit();
			SuspendLayout();

			lblLinkType.Name = "lblLinkType";
			lblLinkType.Text = "Link type:";
			lblLinkType.Location = new System.Drawing.Point(12, 15);
			lblLinkType.Size = new System.Drawing.Size(95, 20);

			cmbLinkType.Name = "cmbLinkType";
			cmbLinkType.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbLinkType.Location = new System.Drawing.Point(110, 12);
			cmbLinkType.Size = new System.Drawing.Size(180, 21);
			cmbLinkType.TabIndex = 0;
			cmbLinkType.SelectedIndexChanged += new EventHandler(cmbLinkType_SelectedIndexChanged);

			lblPortName.Name = "lblPortName";
			lblPortName.Text = "Serial port:";
			lblPortName.Location = new System.Drawing.Point(12, 45);
			lblPortName.Size = new System.Drawing.Size(95, 20);

			cmbPortName.Name = "cmbPortName";
			cmbPortName.DropDownStyle = ComboBoxStyle.DropDown;
			cmbPortName.Location = new System.Drawing.Point(110, 42);
			cmbPortName.Size = new System.Drawing.Size(180, 21);
			cmbPortName.TabIndex = 1;

			lblBaudrate.Name = "lblBaudrate";
			lblBaudrate.Text = "Baud rate:";
			lblBaudrate.Location = new System.Drawing.Point(12, 75);
			lblBaudrate.Size = new System.Drawing.Size(95, 20);

			cmbBaudrate.Name = "cmbBaudrate";
			cmbBaudrate.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbBaudrate.Location = new System.Drawing.Point(110, 72);
			cmbBaudrate.Size = new System.Drawing.Size(180, 21);
			cmbBaudrate.TabIndex = 2;

			lblHost.Name = "lblHost";
			lblHost.Text = "Host:";
			lblHost.Location = new System.Drawing.Point(12, 105);
			lblHost.Size = new System.Drawing.Size(95, 20);

			txtHost.Name = "txtHost";
			txtHost.Text = "localhost";
			txtHost.Location = new System.Drawing.Point(110, 102);
			txtHost.Size = new System.Drawing.Size(180, 20);
			txtHost.TabIndex = 3;

			lblRemotePort.Name = "lblRemotePort";
			lblRemotePort.Text = "Remote port:";
			lblRemotePort.Location = new System.Drawing.Point(12, 135);
			lblRemotePort.Size = new System.Drawing.Size(95, 20);

			numRemotePort.Name = "numRemotePort";
			numRemotePort.Maximum = 65535;
			numRemotePort.Location = new System.Drawing.Point(110, 132);
			numRemotePort.Size = new System.Drawing.Size(100, 20);
			numRemotePort.TabIndex = 4;

			lblLocalPort.Name = "lblLocalPort";
			lblLocalPort.Text = "Local port:";
			lblLocalPort.Location = new System.Drawing.Point(12, 165);
			lblLocalPort.Size = new System.Drawing.Size(95, 20);

			numLocalPort.Name = "numLocalPort";
			numLocalPort.Maximum = 65535;
			numLocalPort.Location = new System.Drawing.Point(110, 162);
			numLocalPort.Size = new System.Drawing.Size(100, 20);
			numLocalPort.TabIndex = 5;

			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnOK.Location = new System.Drawing.Point(134, 200);
			btnOK.Size = new System.Drawing.Size(75, 25);
			btnOK.TabIndex = 6;
			btnOK.Click += new EventHandler(btnOK_Click);

			btnCancel.Name = "btnCancel";
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(215, 200);
			btnCancel.Size = new System.Drawing.Size(75, 25);
			btnCancel.TabIndex = 7;

			Name = "SelectLinkType";
			Text = "Select Link";
			ClientSize = new System.Drawing.Size(302, 237);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.Add(lblLinkType);
			Controls.Add(cmbLinkType);
			Controls.Add(lblPortName);
			Controls.Add(cmbPortName);
			Controls.Add(lblBaudrate);
			Controls.Add(cmbBaudrate);
			Controls.Add(lblHost);
			Controls.Add(txtHost);
			Controls.Add(lblRemotePort);
			Controls.Add(numRemotePort);
			Controls.Add(lblLocalPort);
			Controls.Add(numLocalPort);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			((System.ComponentModel.ISupportInitialize)(numRemotePort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(numLocalPort)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
