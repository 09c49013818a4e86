/*
 * Runs the main window that finds nodes on a ZigBee network over a serial link and shows them as a
 * list, a tree or a diagram. When the window is first shown, the user picks and opens a port. A
 * search first checks whether the attached radio answers in API mode, then starts a search object
 * chosen by that mode and the Series1 box. Bytes from the port are passed on to that object, each
 * node it reports is added to the list, and when it ends the tree and diagram are built from the
 * collected nodes. In API mode, the selected node's address can be written to the local radio's
 * destination settings.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using ZigBeeOp.ZigBee;
using ZigBeeOp.Data;
using ZigBeeExplorer;

namespace ZigBeeOp
{
    public partial class frmSearchZigBee : Form
    {
        private enum Command
        {
            ATND,       // AT command to search network
            TargetDevice,   // Get Target device address

            None,
        }

        enum CurrentStep
        {
            EnterCommandMode,   // Enter command mode
            NodeDiscover,   // send 'ATND'
            ExitCommandMode,
            SetTargetDevice,    // set target device

            None,
        }

        /// <summary>
        /// Holds the saved port name and baud rate; loaded on form load, read and saved by Open.
        /// </summary>
        private SearchConfig mConfig = null;

        /// <summary>
        /// The one serial connection all sends go through; its DataReceived event feeds
        /// OnCommDataReceived.
        /// </summary>
        private CommOpCore mCore = null;
        /// <summary>
        /// Non-null only while IsApiMode is running its probe, so incoming data reaches the probe
        /// during that window.
        /// </summary>
        private APICommand mApiCommand = null;

        /// <summary>
        /// Cleared before each search and before the "+++" send in AT mode.
        /// </summary>
        private ArrayList mDataBuffer = new ArrayList();
        /// <summary>
        /// Starts at MaxValue and is set to the current time when a set-target command is sent.
        /// </summary>
        private DateTime mLastRec = DateTime.MaxValue;

        /// <summary>
        /// At most one of these two is assigned per search, depending on the mode IsApiMode
        /// detects; OnCommDataReceived passes data to whichever fields are non-null.
        /// </summary>
        private SearchZigBeeAT mSearchThreadAT = null;
        private SearchZigBeeAPI mSearchThreadAPI = null;

        /// <summary>
        /// ZigBeeInfo records in the order the search reports them; cleared at each search start
        /// and read by FillTree and FillZBDiagram.
        /// </summary>
        private ArrayList NodeList = new ArrayList();

        private string mCommandString = string.Empty;

      
        public frmSearchZigBee()
        {
            InitializeComponent();
          
            // Created here, not in Load, so it exists before Load subscribes to its event and
            // before Shown opens the port.
            mCore = new CommOpCore();
        }

        private void frmSearchZigBee_Load(object sender, EventArgs e)
        {
            // Shows the splash screen for about one second on the UI thread, then closes it before
            // the window appears.
            Splasher.Show(typeof(SplashScreen));

            Splasher.Status = "Initializing Main Form ...";
            System.Threading.Thread.Sleep(1000);

            Splasher.Close();
            // Subscribing before the port is opened in Shown means no received data is missed.
            mCore.DataReceived += new DataReceivedEventHandler(OnCommDataReceived);


            treeView1.Dock = DockStyle.Fill;
            panelZigBeeDiagram.Dock = DockStyle.Fill;
            listView1.Dock = DockStyle.Fill;

            // The designer leaves all three view buttons unchecked, so setting this raises
            // CheckedChanged, which shows the list and hides the tree and diagram.
            rdList.Checked = true;


            mConfig = new SearchConfig();
            mConfig.Load();
        }

        private void frmSearchZigBee_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            mCore.DataReceived -= new DataReceivedEventHandler(OnCommDataReceived);
        }

        /// <summary>
        /// Sends the selected row's 64-bit address to the local radio as its destination; SubItems
        /// 1 and 2 are SH and SL because SafeSetItem adds the columns in that order.
        /// </summary>
        private void btnSetTarget_Click(object sender, EventArgs e)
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

            if (listView1.SelectedItems.Count != 1)
            {
                return;
            }

            ListViewItem item = listView1.SelectedItems[0];
            string strSH = item.SubItems[1].Text;
            string strSL = item.SubItems[2].Text;

            // In API mode, DH and DL are sent as two separate AT command frames, high half first,
            // using hex strings formatted by the helper.
            if (IsApiMode())
            {
                string str = ZigBeeHelpFunc.GetFormatedHexString(strSH);
                CommonData cmnDt = ZigBeeHelpFunc.GetATCommandData("DH", str);
                mCore.SendDataSync(cmnDt);

                str = ZigBeeHelpFunc.GetFormatedHexString(strSL);
                cmnDt = ZigBeeHelpFunc.GetATCommandData("DL", str);
                mCore.SendDataSync(cmnDt);

                mLastRec = DateTime.Now;

                return;
            }

            // Send "+++" and wait "OK"
            mCommandString = string.Format("ATDH{0}\rATDL{1}\r", strSH, strSL);
          
            mDataBuffer.Clear();
            CommonData cmnData = GetCommonDataFromString("+++", false);
            mCore.SendDataSync(cmnData);

            mLastRec = DateTime.Now;
        }


        private void btnBroadcast_Click(object sender, EventArgs e)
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

            if (IsApiMode())
            {
                return;
            }
        }




        /// <summary>
        /// Passes each block of received bytes to every listener that is currently set: the AT
        /// search, the API search, and the API mode probe.
        /// </summary>
        public void OnCommDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (mSearchThreadAT != null)
            {
                mSearchThreadAT.OnDataReceived(e.Data);
            }

            if (mSearchThreadAPI != null)
            {
                mSearchThreadAPI.OnDataReceived(e.Data);
            }

            if (mApiCommand != null)
            {
                mApiCommand.OnDataReceived(e.Data);
            }

        }

        private delegate void _SafeAddItemCall(ZigBeeInfo info);

        /// <summary>
        /// Can be called from a search's worker events; off the UI thread it queues itself with
        /// BeginInvoke and returns at once, so rows are only ever added on the UI thread.
        /// </summary>
        private void SafeSetItem(ZigBeeInfo info)
        {
            if (listView1.InvokeRequired)
            {
                _SafeAddItemCall d = new _SafeAddItemCall(SafeSetItem);
                this.BeginInvoke(d, new object[] { info });
            }
            else
            {
                ListViewItem item = new ListViewItem();

                item.Text = info.MY;                // MY
                item.SubItems.Add(info.SH);         // SH
                item.SubItems.Add(info.SL);         // SL
                item.SubItems.Add(info.NI);         // NI
                item.SubItems.Add(info.ParentNetworkAddress);     // ParentNetwork
                item.SubItems.Add(info.DeviceType);     // DeviceType
                item.SubItems.Add(info.ProfileID);     // ProfileID
                item.SubItems.Add(info.ManufacturerID);     // ManufacturerID

                // Image indexes 0, 1 and 2 match the coordinator, router and end-device icons in
                // imageList1. Any other type keeps the default image.
                switch (info.DeviceType)
                {
                    case "C":
                        item.ImageIndex = 0;
                        break;
                    case "R":
                        item.ImageIndex = 1;
                        break;
                    case "E":
                        item.ImageIndex = 2;
                        break;
                }


                listView1.Items.Add(item);

                // Added only after the row, so NodeList and the list view stay in the same order.
                NodeList.Add(info);
            }
        }

        /// <summary>
        /// Format the String to CommonData
        /// </summary>
        /// <param name="str"></param>
        /// <param name="addCR"></param>
        /// <returns></returns>
        private CommonData GetCommonDataFromString(string str, bool addCR)
        {
            CommonData cmnData = new CommonData();

            if (addCR)
            {
                str += "\r";
            }

            // Only "\r" is appended; for "+++" with addCR false, the three characters are
            // converted and nothing else.
            cmnData.Content = CommonData.GetBytesFromTextString(str, "\r");

            return cmnData;
        }

        private void btnSearch_Click(object sender, EventArgs e)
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

            // Disables the button and shows the busy picture until OnSearchEnded turns it back on.
            UpdateSearchButtonStatus(false);

            mDataBuffer.Clear();
            listView1.Items.Clear();
            treeView1.Nodes.Clear();


            zigbeeDiagram1.Clear();
            zigbeeDiagram1.Refresh();

            NodeList.Clear();

            // IsApiMode sends a probe and waits on the UI thread before any search starts, so the
            // search class matches the radio's mode. Series1 picks the _S1 subclass in either
            // mode.
            if (IsApiMode())
            {
                if (chkSeries1.Checked)
                {
                    mSearchThreadAPI = new SearchZigBeeAPI_S1(mCore);
                }
                else
                {
                    mSearchThreadAPI = new SearchZigBeeAPI(mCore);
                }

                // Each node found goes to OnNodeFound, and the end of the search re-enables the
                // button through OnSearchEnded.
                mSearchThreadAPI.OnStatusChange += new EventHandler<XBeeSearchArgs>(OnNodeFound);
                mSearchThreadAPI.OnSearchEnded += new EventHandler(OnSearchEnded);
                mSearchThreadAPI.Start();
            }
            else
            {
                if (chkSeries1.Checked)
                {
                    mSearchThreadAT = new SearchZigBeeAT_S1(mCore);
                }
                else
                {
                    mSearchThreadAT = new SearchZigBeeAT(mCore);
                }

                mSearchThreadAT.OnStatusChange += new EventHandler<XBeeSearchArgs>(OnNodeFound);
                mSearchThreadAT.OnSearchEnded += new EventHandler(OnSearchEnded);

                mSearchThreadAT.Start();
            }
        }

        private void OnSearchEnded(object sender, EventArgs e)
        {
            UpdateSearchButtonStatus(true);
        }

        /// <summary>
        /// Thread OnStatusChange Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNodeFound(object sender, XBeeSearchArgs e)
        {
            // Status events without node info are ignored.
            if (e.Info != null)
            {
                SafeSetItem(e.Info);
            }
        }

        /// <summary>
        /// Like SafeSetItem, this re-queues itself onto the UI thread when called from a search
        /// thread.
        /// </summary>
        private void UpdateSearchButtonStatus(bool enable)
        {
            if (btnSearch.InvokeRequired)
            {
                _SafeUpdateButton d = new _SafeUpdateButton(UpdateSearchButtonStatus);
                this.BeginInvoke(d, new object[] { enable });
            }
            else
            {
                btnSearch.Enabled = enable;
                pictureBoxGif.Visible = !btnSearch.Enabled;

                // The tree and diagram are rebuilt only when a search ends, and not for Series1
                // searches, whose results stay in the list only.
                if (enable)
                {
                    if (!chkSeries1.Checked)
                    {
                        FillTree();
                        FillZBDiagram();

                    }

                }
            }
        }

        private delegate void _SafeUpdateButton(bool enable);

        private void FillTree()
        {
            // ZigBeeNode.CreateNodeTree turns the flat list into a tree with a coordinator root;
            // an empty list or a null root leaves the tree view empty.
            ZigBeeInfo[] xbis = (ZigBeeInfo[])NodeList.ToArray(typeof(ZigBeeInfo));
            if (xbis.Length == 0)
            {
                return;
            }

            ZigBeeNode node = ZigBeeNode.CreateNodeTree(xbis);
            treeView1.Nodes.Clear();

            if (node == null) return;

            string nodeName = "Coordinator";

            // The root is always labelled "Coordinator"; its short info text is added only when
            // the root's info is valid.
            if (node.Information.IsValid())
            {
                nodeName += string.Format(" ( {0} ) ", node.Information.ToString("S"));
            }

            TreeNode treeNode = new TreeNode(nodeName);

            treeNode.ImageIndex = 0;
            treeNode.SelectedImageIndex = 0;

            if (node.Child != null)
            {
                for (int i = 0; i < node.Child.Length; i++)
                {
                    TreeNode child = new TreeNode();
                    AddNode(child, node.Child[i]);
                    treeNode.Nodes.Add(child);
                }
            }

            treeView1.Nodes.Add(treeNode);
            treeView1.ExpandAll();
        }


        /// <summary>
        /// Fills in one tree node and recurses depth-first through all its children, choosing icons
        /// as SafeSetItem does.
        /// </summary>
        private void AddNode(TreeNode treeNode, ZigBeeNode node)
        {
            treeNode.Text = node.Information.ToString( "S");

            switch (node.Information.DeviceType)
            {
                case "C":
                    treeNode.ImageIndex = 0;
                    treeNode.SelectedImageIndex = 0;
                    break;
                case "R":
                    treeNode.ImageIndex = 1;
                    treeNode.SelectedImageIndex = 1;
                    break;
                case "E":
                    treeNode.ImageIndex = 2;
                    treeNode.SelectedImageIndex = 2;
                    break;
            }


            if (node.Child != null && node.Child.Length > 0)
            {
                for (int i = 0; i < node.Child.Length; i++)
                {
                    TreeNode child = new TreeNode();
                    AddNode(child, node.Child[i]);
                    treeNode.Nodes.Add(child);
                }
            }
        }

        /// <summary>
        /// Places the coordinator at (50,50) and each child 150 pixels to the right of its parent's
        /// link point. Siblings are stacked downward so no subtree overlaps the one above it.
        /// </summary>
        private void FillZBDiagram()
        {
            zigbeeDiagram1.Clear();

            ZigBeeInfo[] xbis = (ZigBeeInfo[])NodeList.ToArray(typeof(ZigBeeInfo));
            if (xbis.Length == 0)
            {
                return;
            }

            ZigBeeNode node = ZigBeeNode.CreateNodeTree(xbis);
            if (node == null) return;

            ZBNode zbCoordinator = new ZBCoordinator(new Point(50, 50));
            zbCoordinator.ZigBeeInfo = node.Information;
            zigbeeDiagram1.AddZigBeeNode(zbCoordinator);

            Rectangle rect = zbCoordinator.Rectangle;

            if (node.Child != null)
            {
                int top = zbCoordinator.LinkPoint.Y;

                for (int i = 0; i < node.Child.Length; i++)
                {
                    ZBNode zbRouter = null;

                    // Only type "R" gets a router shape; every other type, including any "C" below
                    // the root, is drawn as an end device.
                    if (node.Child[i].Information.DeviceType == "R")
                    {
                        zbRouter = new ZBRouter();
                    }
                    else
                    {
                        zbRouter = new ZBEndDevice();
                    }

                    zbRouter.LinkPoint = new Point(zbCoordinator.LinkPoint.X + 150, top);
                    zbRouter.ZigBeeInfo = node.Child[i].Information;

                    Link link = new Link(zbCoordinator, zbRouter);

                    zigbeeDiagram1.AddZigBeeNode(zbRouter);
                    zigbeeDiagram1.AddLinks(link);

                    Rectangle rectSub = AddZbNode(zbRouter, node.Child[i]);
                    rect = JoinRect(rect, rectSub);

                    // The next sibling starts 100 pixels below everything drawn so far. For
                    // example, if the combined box now ends at y=300, the next child's link point
                    // is placed at y=400.
                    top = rect.Bottom + 100;
                }
            }

            zigbeeDiagram1.Refresh();
        }

        /// <summary>
        /// Returns the smallest rectangle covering both inputs; for example, (0,0,10,10) and
        /// (5,20,10,10) give x=0, y=0, right=15, bottom=30, which is (0,0,15,30).
        /// </summary>
        private Rectangle JoinRect(Rectangle rc1, Rectangle rc2)
        {
            int x = Math.Min(rc1.X, rc2.X);
            int y = Math.Min(rc1.Top, rc2.Top);
            int r = Math.Max(rc1.Right, rc2.Right);
            int b = Math.Max(rc1.Bottom, rc2.Bottom);

            return new Rectangle(x, y, r - x, b - y);
        }
        /// <summary>
        /// Get Rectangle Bounds
        /// </summary>
        /// <param name="zbRouter"></param>
        /// <returns></returns>
        private Rectangle AddZbNode(ZBNode zbRouter, ZigBeeNode node)
        {
            Rectangle rect = zbRouter.Rectangle;

            if (node.Child != null && node.Child.Length > 0)
            {
                // The first child lines up with its parent's link point, and later ones move down
                // past each finished subtree.
                int top = zbRouter.LinkPoint.Y;

                for (int i = 0; i < node.Child.Length; i++)
                {
                    ZBNode zbRouterSub = null;

                    if (node.Child[i].Information.DeviceType == "R")
                    {
                        zbRouterSub = new ZBRouter();
                    }
                    else
                    {
                        zbRouterSub = new ZBEndDevice();
                    }

                    zbRouterSub.LinkPoint = new Point(zbRouter.LinkPoint.X + 150, top);
                    zbRouterSub.ZigBeeInfo = node.Child[i].Information;

                    Link link = new Link(zbRouter, zbRouterSub);

                    zigbeeDiagram1.AddZigBeeNode(zbRouterSub);
                    zigbeeDiagram1.AddLinks(link);

                    Rectangle rectSub = AddZbNode(zbRouterSub, node.Child[i]);

                    rect = JoinRect(rect, rectSub);

                    top = rect.Bottom + 100;
                }
            }

            return rect;
        }

        /// <summary>
        /// Shows only the view whose button is checked; the three buttons act as one radio group,
        /// so exactly one view is visible after a click.
        /// </summary>
        private void RdListClick(object sender, EventArgs e)
        {
            listView1.Visible = rdList.Checked;
            treeView1.Visible = rdTree.Checked;
            panelZigBeeDiagram.Visible = rdDiagram.Checked;
        }

        private void RdListCheckedChanged(object sender, EventArgs e)
        {
            listView1.Visible = rdList.Checked;
            treeView1.Visible = rdTree.Checked;
            panelZigBeeDiagram.Visible = rdDiagram.Checked;
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutDialog dlg = new AboutDialog();
            dlg.ShowDialog();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmSearchZigBee_Shown(object sender, EventArgs e)
        {
            // Opening the port from Shown means cancelling the port dialog closes the window as
            // soon as it appears.
            Open();
           
        }

        private void openPortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Open();
        }

        private void Open()
        {
            SelectLinkType dlg = new SelectLinkType();

            PortData portData = new PortData();
            portData.Baudrate = mConfig.Baudrate1;
            portData.PortName = mConfig.PortName1;
            // Stop bits are always set to Two here; only the port name and baud rate come from the
            // saved config.
            portData.StopBits = System.IO.Ports.StopBits.Two;

            if (portData.PortName == string.Empty)
            {
                portData.PortName = "COM1";
            }

            dlg.Data = portData;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The config is saved only when the dialog returns port settings, but mCore.Open
                // is called with whatever data the dialog returns.
                if (dlg.Data is PortData)
                {
                    portData = (PortData)dlg.Data;
                    mConfig.PortName1 = portData.PortName;
                    mConfig.Baudrate1 = portData.Baudrate;
                    mConfig.Save();
                }

                mCore.Open(dlg.Data);
            }
            else
            {
                // Cancel closes the form, both at startup and from the Open Port menu.
                this.Close();
            }

        }

        /// <summary>
        /// Treats the radio as being in API mode when an API query for "SH" returns a non-empty hex
        /// string. An empty reply or any exception means AT mode.
        /// </summary>
        private bool IsApiMode()
        {
            bool isApi = false;

            try
            {
                // Assigned to the field before the query so that OnCommDataReceived passes the
                // reply to this object.
                mApiCommand = new APICommand(mCore);
                if (mApiCommand.GetHexStringProperty("SH") != string.Empty)
                {
                    isApi = true;
                }
            }
            catch
            {
                isApi = false;
            }
            finally
            {
                // Cleared in every case, so later received data is no longer sent to the probe.
                mApiCommand = null;
            }

            return isApi;
        }
    }
}
