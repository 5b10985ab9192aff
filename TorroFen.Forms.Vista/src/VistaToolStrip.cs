/*
 * Gives a ToolStrip a two-tone gradient bar between two-pixel lines at top and bottom, with the
 * grip hidden. Every added item gets white text and 5 px padding. OnPaint draws the top lines and
 * background, then calls base.OnPaint to draw the items over them, then draws the bottom lines
 * last so items cannot cover them.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TorroFen.Forms.Vista
{
	public class VistaToolStrip : ToolStrip
	{
		/// <summary>
		/// Initializes a new instance of <see cref="VistaToolStrip"/>
		/// </summary>
		public VistaToolStrip()
		{
			GripStyle = ToolStripGripStyle.Hidden;
			RenderMode = ToolStripRenderMode.System;
			Padding = new Padding(5, 0, 5, 0);
		}

		protected override void OnItemAdded(ToolStripItemEventArgs e)
		{
			// The styling is set before base runs, so the item already has it when the ItemAdded
			// event is raised.
			e.Item.Padding = new Padding(5);
			e.Item.ForeColor = Color.White;
			base.OnItemAdded(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			using (Pen pen = new Pen(Color.FromArgb(101, 111, 123)))
				e.Graphics.DrawLine(pen, new Point(0, 0), new Point(r.Width, 0));
			using (Pen pen = new Pen(Color.FromArgb(179, 205, 216)))
				e.Graphics.DrawLine(pen, new Point(0, 1), new Point(r.Width, 1));

			// paint background
			Rectangle rTop = new Rectangle(0, 2, r.Width, (r.Height - 4) / 2);
			using (System.Drawing.Drawing2D.LinearGradientBrush gradTop = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 2,
				rTop.Width, rTop.Height + 1), Color.FromArgb(134, 176, 192), Color.FromArgb(67, 134, 158), System.Drawing.Drawing2D.LinearGradientMode.Vertical))
				e.Graphics.FillRectangle(gradTop, rTop);

			// The bottom half takes the remainder, so odd heights still fill: height 25 gives a
			// top half of 10 rows and a bottom half of 11 rows starting at y 12.
			Rectangle rBottom = new Rectangle(0, rTop.Bottom, r.Width, r.Height - 4 - rTop.Height);
			using (System.Drawing.Drawing2D.LinearGradientBrush gradBottom = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, rBottom.Y,
				rBottom.Width, rBottom.Height + 1), Color.FromArgb(15, 91, 119), Color.FromArgb(81, 156, 171), System.Drawing.Drawing2D.LinearGradientMode.Vertical))
				e.Graphics.FillRectangle(gradBottom, rBottom);

			base.OnPaint(e);

			// paint trails
			using (Pen pen = new Pen(Color.FromArgb(150, 197, 206)))
				e.Graphics.DrawLine(pen, new Point(0, r.Height - 2), new Point(r.Width, r.Height - 2));
			using (Pen pen = new Pen(Color.FromArgb(6, 45, 65)))
				e.Graphics.DrawLine(pen, new Point(0, r.Height - 1), new Point(r.Width, r.Height - 1));
		}
	}
}
