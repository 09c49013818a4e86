/*
 * Tests that ZigBeeNode.CreateNodeTree builds a parent-child tree from a flat ZigBeeInfo array.
 * Each node's place comes from matching its ParentNetworkAddress against another node's MY. The
 * coordinator becomes the root. When no coordinator is given, an invalid placeholder root is used.
 */
using Xunit;
using ZigBeeOp.ZigBee;

namespace ZigBeeExplorer.Tests
{
    public class NodeTreeTests
    {
        /// <summary>
        /// Builds a node whose SL and NI are derived from its MY so each node is distinct. For
        /// example, "1A2B" gives SL "11A2B" and NI "N1A2B".
        /// </summary>
        private static ZigBeeInfo Node(string my, string parent, string type)
        {
            ZigBeeInfo info = new ZigBeeInfo();
            info.MY = my;
            info.SH = "13A200";
            info.SL = "1" + my;
            info.NI = "N" + my;
            info.ParentNetworkAddress = parent;
            info.DeviceType = type;
            return info;
        }

        [Fact]
        public void EndDevicesHangUnderTheirParent()
        {
            ZigBeeInfo coordinator = Node("0", "FFFE", "C");
            ZigBeeInfo router = Node("1A2B", "FFFE", "R");
            ZigBeeInfo underRouter = Node("3C4D", "1A2B", "E");
            // The parent "0000" is written differently from the coordinator's MY "0", yet the test
            // expects it to match.
            ZigBeeInfo underCoordinator = Node("5E6F", "0000", "E");

            // The input is deliberately out of order, with the coordinator last, so the tree must
            // not depend on input order.
            ZigBeeNode root = ZigBeeNode.CreateNodeTree(new ZigBeeInfo[] { underRouter, router, underCoordinator, coordinator });

            Assert.Same(coordinator, root.Information);
            Assert.Equal(2, root.Child.Length);
            // The coordinator's children keep their input order: the router comes before
            // underCoordinator.
            Assert.Same(router, root.Child[0].Information);
            Assert.Same(underRouter, root.Child[0].Child[0].Information);
            Assert.Same(underCoordinator, root.Child[1].Information);
        }

        [Fact]
        public void WithoutACoordinatorTheRootIsInvalid()
        {
            // The lone router has no parent node, so the test expects it to hang under the
            // placeholder root.
            ZigBeeNode root = ZigBeeNode.CreateNodeTree(new ZigBeeInfo[] { Node("1A2B", "FFFE", "R") });

            Assert.False(root.Information.IsValid());
            Assert.Single(root.Child);
        }
    }
}
