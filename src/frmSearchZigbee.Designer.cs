namespace ZigBeeOp
{
    partial class frmSearchZigBee
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZigBeeOp.frmSearchZigBee));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.listView1 = new System.Windows.Forms.ListView();
            this.MY = new System.Windows.Forms.ColumnHeader();
            this.SH = new System.Windows.Forms.ColumnHeader();
            this.SL = new System.Windows.Forms.ColumnHeader();
            this.NI = new System.Windows.Forms.ColumnHeader();
            this.ParentAddr = new System.Windows.Forms.ColumnHeader();
            this.DeviceType = new System.Windows.Forms.ColumnHeader();
            this.ProfileID = new System.Windows.Forms.ColumnHeader();
            this.ManufacturerID = new System.Windows.Forms.ColumnHeader();
            this.Status = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnSetTarget = new System.Windows.Forms.Button();
            this.btnBroadcast = new System.Windows.Forms.Button();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkSeries1 = new System.Windows.Forms.CheckBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.rdDiagram = new System.Windows.Forms.RadioButton();
            this.rdTree = new System.Windows.Forms.RadioButton();
            this.rdList = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelZigBeeDiagram = new System.Windows.Forms.Panel();
            this.zigbeeDiagram1 = new zigbeeDiagram();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openPortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBoxGif = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panelZigBeeDiagram.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGif)).BeginInit();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.MY,
            this.SH,
            this.SL,
            this.NI,
            this.ParentAddr,
            this.DeviceType,
            this.ProfileID,
            this.ManufacturerID,
            this.Status});
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(3, 6);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(423, 181);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // MY
            // 
            this.MY.Text = "MY";
            // 
            // SH
            // 
            this.SH.Text = "SH";
            this.SH.Width = 78;
            // 
            // SL
            // 
            this.SL.Text = "SL";
            this.SL.Width = 76;
            // 
            // NI
            // 
            this.NI.Text = "NI";
            this.NI.Width = 103;
            // 
            // ParentAddr
            // 
            this.ParentAddr.Text = "Parent";
            this.ParentAddr.Width = 65;
            // 
            // DeviceType
            // 
            this.DeviceType.Text = "Type";
            this.DeviceType.Width = 68;
            // 
            // ProfileID
            // 
            this.ProfileID.Text = "Profile ID";
            this.ProfileID.Width = 65;
            // 
            // ManufacturerID
            // 
            this.ManufacturerID.Text = "Manufaturer ID";
            this.ManufacturerID.Width = 99;
            // 
            // Status
            // 
            this.Status.Text = "Status";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "icon_coordinator.bmp");
            this.imageList1.Images.SetKeyName(1, "icon_router.bmp");
            this.imageList1.Images.SetKeyName(2, "icon_enddevice.bmp");
            // 
            // btnSetTarget
            // 
            this.btnSetTarget.Location = new System.Drawing.Point(641, 23);
            this.btnSetTarget.Name = "btnSetTarget";
            this.btnSetTarget.Size = new System.Drawing.Size(131, 23);
            this.btnSetTarget.TabIndex = 0;
            this.btnSetTarget.Text = "Set As Target Device";
            this.btnSetTarget.UseVisualStyleBackColor = true;
            this.btnSetTarget.Visible = false;
            this.btnSetTarget.Click += new System.EventHandler(this.btnSetTarget_Click);
            // 
            // btnBroadcast
            // 
            this.btnBroadcast.Location = new System.Drawing.Point(641, 23);
            this.btnBroadcast.Name = "btnBroadcast";
            this.btnBroadcast.Size = new System.Drawing.Size(131, 23);
            this.btnBroadcast.TabIndex = 0;
            this.btnBroadcast.Text = "Broadcast To All";
            this.btnBroadcast.UseVisualStyleBackColor = true;
            this.btnBroadcast.Visible = false;
            this.btnBroadcast.Click += new System.EventHandler(this.btnBroadcast_Click);
            // 
            // treeView1
            // 
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(82, 70);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(516, 239);
            this.treeView1.TabIndex = 3;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 513);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(719, 22);
            this.statusStrip1.TabIndex = 5;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.chkSeries1);
            this.panel1.Controls.Add(this.btnSearch);
            this.panel1.Controls.Add(this.rdDiagram);
            this.panel1.Controls.Add(this.btnSetTarget);
            this.panel1.Controls.Add(this.rdTree);
            this.panel1.Controls.Add(this.btnBroadcast);
            this.panel1.Controls.Add(this.rdList);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(719, 52);
            this.panel1.TabIndex = 6;
            // 
            // chkSeries1
            // 
            this.chkSeries1.AutoSize = true;
            this.chkSeries1.Location = new System.Drawing.Point(331, 17);
            this.chkSeries1.Name = "chkSeries1";
            this.chkSeries1.Size = new System.Drawing.Size(61, 17);
            this.chkSeries1.TabIndex = 8;
            this.chkSeries1.Text = "Series1";
            this.chkSeries1.UseVisualStyleBackColor = true;
            // 
            // btnSearch
            // 
            this.btnSearch.Image = global::ZigBeeExplorer.Properties.Resources.ico_zb_search_search;
            this.btnSearch.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSearch.Location = new System.Drawing.Point(12, 5);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(128, 42);
            this.btnSearch.TabIndex = 0;
            this.btnSearch.Text = "Search Network";
            this.btnSearch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // rdDiagram
            // 
            this.rdDiagram.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdDiagram.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.rdDiagram.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rdDiagram.ForeColor = System.Drawing.Color.Transparent;
            this.rdDiagram.Image = global::ZigBeeExplorer.Properties.Resources.ico_zb_search_diagram;
            this.rdDiagram.Location = new System.Drawing.Point(262, 4);
            this.rdDiagram.Name = "rdDiagram";
            this.rdDiagram.Size = new System.Drawing.Size(50, 45);
            this.rdDiagram.TabIndex = 5;
            this.rdDiagram.TabStop = true;
            this.rdDiagram.UseVisualStyleBackColor = true;
            this.rdDiagram.Click += new System.EventHandler(this.RdListClick);
            // 
            // rdTree
            // 
            this.rdTree.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdTree.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.rdTree.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rdTree.ForeColor = System.Drawing.Color.Transparent;
            this.rdTree.Image = global::ZigBeeExplorer.Properties.Resources.ico_zb_search_tree;
            this.rdTree.Location = new System.Drawing.Point(206, 4);
            this.rdTree.Name = "rdTree";
            this.rdTree.Size = new System.Drawing.Size(50, 45);
            this.rdTree.TabIndex = 5;
            this.rdTree.TabStop = true;
            this.rdTree.UseVisualStyleBackColor = true;
            this.rdTree.Click += new System.EventHandler(this.RdListClick);
            // 
            // rdList
            // 
            this.rdList.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdList.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.rdList.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rdList.ForeColor = System.Drawing.Color.Transparent;
            this.rdList.Image = global::ZigBeeExplorer.Properties.Resources.ico_zb_search_list;
            this.rdList.Location = new System.Drawing.Point(146, 4);
            this.rdList.Name = "rdList";
            this.rdList.Size = new System.Drawing.Size(50, 45);
            this.rdList.TabIndex = 5;
            this.rdList.TabStop = true;
            this.rdList.UseVisualStyleBackColor = true;
            this.rdList.Click += new System.EventHandler(this.RdListClick);
            this.rdList.CheckedChanged += new System.EventHandler(this.RdListCheckedChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panelZigBeeDiagram);
            this.panel2.Controls.Add(this.listView1);
            this.panel2.Controls.Add(this.treeView1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 76);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(719, 437);
            this.panel2.TabIndex = 7;
            // 
            // panelZigBeeDiagram
            // 
            this.panelZigBeeDiagram.AutoScroll = true;
            this.panelZigBeeDiagram.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(230)))), ((int)(((byte)(247)))));
            this.panelZigBeeDiagram.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelZigBeeDiagram.Controls.Add(this.zigbeeDiagram1);
            this.panelZigBeeDiagram.Location = new System.Drawing.Point(12, 17);
            this.panelZigBeeDiagram.Name = "panelZigBeeDiagram";
            this.panelZigBeeDiagram.Size = new System.Drawing.Size(620, 289);
            this.panelZigBeeDiagram.TabIndex = 5;
            // 
            // zigbeeDiagram1
            // 
            this.zigbeeDiagram1.Location = new System.Drawing.Point(3, 3);
            this.zigbeeDiagram1.Name = "zigbeeDiagram1";
            this.zigbeeDiagram1.Size = new System.Drawing.Size(654, 324);
            this.zigbeeDiagram1.TabIndex = 4;
            this.zigbeeDiagram1.Text = "zigbeeDiagram1";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(719, 24);
            this.menuStrip1.TabIndex = 11;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openPortToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openPortToolStripMenuItem
            // 
            this.openPortToolStripMenuItem.Name = "openPortToolStripMenuItem";
            this.openPortToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openPortToolStripMenuItem.Text = "Open Port";
            this.openPortToolStripMenuItem.Click += new System.EventHandler(this.openPortToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // pictureBoxGif
            // 
            this.pictureBoxGif.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxGif.Image = global::ZigBeeExplorer.Properties.Resources.search_gif;
            this.pictureBoxGif.Location = new System.Drawing.Point(253, 124);
            this.pictureBoxGif.Name = "pictureBoxGif";
            this.pictureBoxGif.Size = new System.Drawing.Size(139, 140);
            this.pictureBoxGif.TabIndex = 10;
            this.pictureBoxGif.TabStop = false;
            this.pictureBoxGif.Visible = false;
            // 
            // frmSearchZigBee
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(719, 535);
            this.Controls.Add(this.pictureBoxGif);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSearchZigBee";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bee Explorer";
            this.Load += new System.EventHandler(this.frmSearchZigBee_Load);
            this.Shown += new System.EventHandler(this.frmSearchZigBee_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmSearchZigBee_FormClosed);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panelZigBeeDiagram.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGif)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader SH;
        private System.Windows.Forms.ColumnHeader SL;
        private System.Windows.Forms.ColumnHeader NI;
        private System.Windows.Forms.ColumnHeader MY;
        private System.Windows.Forms.ColumnHeader ParentAddr;
        private System.Windows.Forms.ColumnHeader DeviceType;
        private System.Windows.Forms.ColumnHeader ProfileID;
        private System.Windows.Forms.ColumnHeader ManufacturerID;
        private System.Windows.Forms.ColumnHeader Status;
        private System.Windows.Forms.Button btnSetTarget;
        private System.Windows.Forms.Button btnBroadcast;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private zigbeeDiagram zigbeeDiagram1;
        private System.Windows.Forms.Panel panelZigBeeDiagram;
		private System.Windows.Forms.CheckBox chkSeries1;
        private System.Windows.Forms.RadioButton rdDiagram;
        private System.Windows.Forms.RadioButton rdTree;
        private System.Windows.Forms.RadioButton rdList;
        private System.Windows.Forms.PictureBox pictureBoxGif;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openPortToolStripMenuItem;
    }
}
