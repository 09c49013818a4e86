/*
 * Runs the AT and API node searches, each in a Series 1 and a Series 2 variant, over a ModuleLink.
 * The found nodes are checked against the shipped network. One test checks the found nodes' tree
 * shape, another the flat list, and a third that a search over a connection that never answers
 * still reports its end.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZigBeeOp;
using ZigBeeOp.ZigBee;

namespace ZigBeeExplorer.Tests
{
    /// <summary>
    /// The four search classes against the module stand-in, picked and wired as the main window
    /// picks and wires them.
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// Picks the search class by mode and series. The Series 1 subclasses are held in their
        /// base type. Incoming link data goes to the search, every OnStatusChange adds its node to
        /// found, and OnSearchEnded releases the wait.
        /// </summary>
        private static List<ZigBeeInfo> Search(CommOpCore core, bool apiMode, bool series1)
        {
            List<ZigBeeInfo> found = new List<ZigBeeInfo>();
            ManualResetEvent ended = new ManualResetEvent(false);
            if (apiMode)
            {
                SearchZigBeeAPI search = series1 ? new SearchZigBeeAPI_S1(core) : new SearchZigBeeAPI(core);
                core.DataReceived += (s, e) => search.OnDataReceived(e.Data);
                search.OnStatusChange += (s, e) => found.Add(e.Info);
                search.OnSearchEnded += (s, e) => ended.Set();
                search.Start();
            }
            else
            {
                SearchZigBeeAT search = series1 ? new SearchZigBeeAT_S1(core) : new SearchZigBeeAT(core);
                core.DataReceived += (s, e) => search.OnDataReceived(e.Data);
                search.OnStatusChange += (s, e) => found.Add(e.Info);
                search.OnSearchEnded += (s, e) => ended.Set();
                search.Start();
            }
            // The search must end within 40 s. Otherwise the assert fails instead of the test
            // hanging.
            Assert.True(ended.WaitOne(40000));
            return found;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Series2SearchFindsTheNetworksShape(bool apiMode)
        {
            using (ModuleLink link = new ModuleLink(apiMode, false))
            {
                List<ZigBeeInfo> found = Search(link.Core, apiMode, false);

                // The shipped network has eight nodes, and each is reported once.
                Assert.Equal(8, found.Count);
                ZigBeeNode root = ZigBeeNode.CreateNodeTree(found.ToArray());
                Assert.Equal("COORDINATOR", root.Information.NI);
                // ROUTER_A, ROUTER_B and the end device END_C1 hang directly under the
                // coordinator, in this order.
                Assert.Equal(new[] { "ROUTER_A", "ROUTER_B", "END_C1" }, System.Array.ConvertAll(root.Child, c => c.Information.NI));
                ZigBeeInfo end = root.Child[0].Child[0].Information;
                // ROUTER_A's first child must carry END_A1's serial low, device type, profile ID
                // and manufacturer ID.
                Assert.Equal(new[] { "END_A1", "40A0B011", "E", "C105", "101E" }, new[] { end.NI, end.SL, end.DeviceType, end.ProfileID, end.ManufacturerID });
                // ROUTER_B has two children.
                Assert.Equal(2, root.Child[1].Child.Length);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Series1SearchListsTheNodes(bool apiMode)
        {
            using (ModuleLink link = new ModuleLink(apiMode, true))
            {
                List<ZigBeeInfo> found = Search(link.Core, apiMode, true);

                // A Series 1 search is only checked as a list, and the second node found is
                // ROUTER_A.
                Assert.Equal(8, found.Count);
                Assert.Equal("ROUTER_A", found[1].NI);
                // Only the end of SL is compared, so any leading digits before it are not checked.
                Assert.EndsWith("40A0B002", found[1].SL);
            }
        }

        [Fact]
        public void SearchOnASilentModuleEnds()
        {
            // Port 0 lets the system choose a free port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            CommOpCore core = LinkTests.OpenTcpClient(listener, c => { });
            // The accepted client is never written to, so the search gets no reply at all.
            using (TcpClient silent = listener.AcceptTcpClient())
            {
                // With no answers the search must still end, and it reports no nodes.
                Assert.Empty(Search(core, false, false));
            }
            core.Close();
            listener.Stop();
        }
    }
}
