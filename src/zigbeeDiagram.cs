using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp
{
	/// <summary>
	/// Draws the network: the links, then each node with its label. It grows to fit its nodes, so
	/// the scrolling panel around it shows them all.
	/// </summary>
	public class zigbeeDiagram : Control
	{
		private List<ZBNode> mNodes = new List<ZBNode>();
		private List<Link> mLinks = new List<Link>();

		public zigbeeDiagram()
		{
			DoubleBuffered = true;
		}

		public void Clear()
		{
			mNodes.Clear();
			mLinks.Clear();
			Invalidate();
		}

		/// <summary>
		/// Leaves room right of and below the node for its label.
		/// </summary>
		public void AddZigBeeNode(ZBNode node)
		{
			mNodes.Add(node);
			Width = Math.Max(Width, node.Rectangle.Right + 120);
			Height = Math.Max(Height, node.Rectangle.Bottom + 40);
			Invalidate();
		}

		public void AddLinks(Link link)
		{
			mLinks.Add(link);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			foreach (Link link in mLinks)
			{
				e.Graphics.DrawLine(Pens.DimGray, link.From.LinkPoint, link.To.LinkPoint);
			}
			foreach (ZBNode node in mNodes)
			{
				node.Draw(e.Graphics, Font);
			}
			base.OnPaint(e);
		}
	}

	/// <summary>
	/// A node of the diagram, drawn as a circle around LinkPoint with its label below, from its left
	/// edge on.
	/// </summary>
	public abstract class ZBNode
	{
		private const int SIZE = 30;

		public Point LinkPoint;
		public ZigBeeInfo ZigBeeInfo;

		public Rectangle Rectangle
		{
			get { return new Rectangle(LinkPoint.X - SIZE / 2, LinkPoint.Y - SIZE / 2, SIZE, SIZE); }
		}

		protected abstract Brush Fill { get; }

		protected abstract string Kind { get; }

		/// <summary>
		/// A node without valid info is labelled with its kind.
		/// </summary>
		public void Draw(Graphics g, Font font)
		{
			g.FillEllipse(Fill, Rectangle);
			g.DrawEllipse(Pens.Black, Rectangle);
			string label = ZigBeeInfo != null && ZigBeeInfo.IsValid() ? ZigBeeInfo.ToString("S") : Kind;
			g.DrawString(label, font, Brushes.Black, Rectangle.Left, Rectangle.Bottom + 2);
		}
	}

	public class ZBCoordinator : ZBNode
	{
		public ZBCoordinator(Point linkPoint)
		{
			LinkPoint = linkPoint;
		}

		protected override Brush Fill
		{
			get { return Brushes.OrangeRed; }
		}

		protected override string Kind
		{
			get { return "Coordinator"; }
		}
	}

	public class ZBRouter : ZBNode
	{
		protected override Brush Fill
		{
			get { return Brushes.LimeGreen; }
		}

		protected override string Kind
		{
			get { return "Router"; }
		}
	}

	public class ZBEndDevice : ZBNode
	{
		protected override Brush Fill
		{
			get { return Brushes.Gold; }
		}

		protected override string Kind
		{
			get { return "End Device"; }
		}
	}

	public class Link
	{
		public ZBNode From;
		public ZBNode To;

		public Link(ZBNode from, ZBNode to)
		{
			From = from;
			To = to;
		}
	}
}
