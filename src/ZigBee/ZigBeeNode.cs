using System;
using System.Globalization;

namespace ZigBeeOp.ZigBee
{
	/// <summary>
	/// A node of the network's tree: the coordinator at the root, routers under it, and each end
	/// device under its parent.
	/// </summary>
	public class ZigBeeNode
	{
		public ZigBeeInfo Information;
		public ZigBeeNode[] Child = new ZigBeeNode[0];

		private ZigBeeNode(ZigBeeInfo info)
		{
			Information = info;
		}

		private void AddChild(ZigBeeNode node)
		{
			Array.Resize(ref Child, Child.Length + 1);
			Child[Child.Length - 1] = node;
		}

		/// <summary>
		/// The root holds the coordinator's info, or an empty, invalid info when the list has no
		/// coordinator. Routers hang under the root; any other node hangs under the router whose MY
		/// is its parent address, or else under the root.
		/// </summary>
		public static ZigBeeNode CreateNodeTree(ZigBeeInfo[] infos)
		{
			ZigBeeNode root = new ZigBeeNode(new ZigBeeInfo());
			foreach (ZigBeeInfo info in infos)
			{
				if (info.DeviceType == "C")
				{
					root.Information = info;
				}
				else if (info.DeviceType == "R")
				{
					root.AddChild(new ZigBeeNode(info));
				}
			}
			ZigBeeNode[] routers = root.Child;
			foreach (ZigBeeInfo info in infos)
			{
				if (info.DeviceType == "C" || info.DeviceType == "R")
				{
					continue;
				}
				ZigBeeNode parent = Array.Find(routers, r => IsSameAddress(r.Information.MY, info.ParentNetworkAddress));
				(parent ?? root).AddChild(new ZigBeeNode(info));
			}
			return root;
		}

		/// <summary>
		/// Compares as hex numbers: AT mode prints addresses without leading zeros.
		/// </summary>
		private static bool IsSameAddress(string address1, string address2)
		{
			int value1, value2;
			if (int.TryParse(address1, NumberStyles.HexNumber, null, out value1)
				&& int.TryParse(address2, NumberStyles.HexNumber, null, out value2))
			{
				return value1 == value2;
			}
			return address1 == address2;
		}
	}
}
