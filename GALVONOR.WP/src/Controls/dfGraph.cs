/*
 * Owner-drawn bar chart. Points set through the write-only indexer are kept sorted by X, and every
 * change invalidates the control. OnPaint then redraws the two captions, a frame and one bar per
 * point that lies inside minX..maxX.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GALVONOR.WP
{
	/// <summary>
	/// Bar graph of values by whole X steps, scaled to minX..maxX and minY..maxY, with two
	/// caption lines above the plot.
	/// </summary>
	public class dfGraph : Control
	{
		SortedDictionary<long, double> m_Points = new SortedDictionary<long, double>();

		public string Caption1 { get; set; } = "";
		public string Caption2 { get; set; } = "";
		public double minX { get; set; }
		public double maxX { get; set; }
		public double minY { get; set; }
		public double maxY { get; set; }

		public dfGraph()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		public void Reset()
		{
			m_Points.Clear();
			Invalidate();
		}

		public double this[long inX]
		{
			set
			{
				m_Points[inX] = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics G = e.Graphics;
			G.Clear(BackColor);
			int LineH = Font.Height;
			using (Brush TextBrush = new SolidBrush(ForeColor))
			{
				G.DrawString(Caption1, Font, TextBrush, 2, 2);
				G.DrawString(Caption2, Font, TextBrush, 2, 2 + LineH);
			}
			Rectangle R = new Rectangle(2, 4 + 2 * LineH, Width - 5, Height - 7 - 2 * LineH);
			if (R.Width <= 0 || R.Height <= 0) return;
			G.DrawRectangle(SystemPens.ControlDark, R);
			// With an empty or inverted range only the frame is drawn, which also keeps the
			// divisions below from hitting zero.
			if (maxX <= minX || maxY <= minY) return;

			// Each whole X gets an equal slot. For example, minX 0, maxX 9 and a 200-pixel plot
			// give StepW 20, so the bar for X = 3 starts at R.Left + 61 and is 20 pixels wide.
			double StepW = R.Width / (maxX - minX + 1);
			using (Brush BarBrush = new SolidBrush(Color.SteelBlue))
			{
				foreach (KeyValuePair<long, double> P in m_Points)
				{
					if (P.Key < minX || P.Key > maxX) continue;
					// Values are clamped to minY..maxY, so bars never leave the plot, and a value
					// at minY draws nothing.
					double V = Math.Min(Math.Max(P.Value, minY), maxY);
					int H = (int)Math.Round((V - minY) / (maxY - minY) * (R.Height - 1));
					int X = R.Left + 1 + (int)((P.Key - minX) * StepW);
					int W = Math.Max(1, (int)StepW);
					if (H > 0) G.FillRectangle(BarBrush, X, R.Bottom - H, W, H);
				}
			}
		}
	}
}
