/*
 * Extends the DWM frame into the form's client area by GlassMargin and fills those areas with
 * black, or gray in the designer. It can also let the user drag the window by them. Setting
 * GlassMargin directly, or through GlassFullWindow (all sides -1), calls UpdateGlass, which
 * applies the margins and invalidates; OnLoad applies them again. GetGlassRectangles is shared by
 * DrawGlass, for painting, and by WndProc, which turns client hit tests inside those strips into
 * caption hits.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace TorroFen.Forms.Vista
{
	/// <summary>
	/// Defines a form which runs well with DWM.
	/// </summary>
	public class GlassForm : Form
	{
		private Padding glassMargin;

		/// <summary>
		/// Gets or sets the margin for the aero glass area within this form.
		/// </summary>
		[Description("Gets or sets the margin for the aero glass area within this form.")]
		[Category("Vista")]
		public Padding GlassMargin
		{
			get
			{
				return glassMargin;
			}
			set
			{
				glassMargin = value;
				UpdateGlass();
			}
		}

		/// <summary>
		/// Gets or sets if the glass is extended to the entire window.
		/// </summary>
		[Description("Gets or sets if the glass is extended to the entire window.")]
		[Category("Vista")]
		public bool GlassFullWindow
		{
			get
			{
				// True only when all four sides are -1, so a mix such as (-1,0,0,0) counts as not
				// full.
				return 
					GlassMargin.Top == -1 &&
					GlassMargin.Left == -1 &&
					GlassMargin.Right == -1 &&
					GlassMargin.Bottom == -1;
			}
			set
			{
				// Setting false resets every side to 0, discarding any custom margins.
				if (value)
					GlassMargin = new Padding(-1);
				else
					GlassMargin = new Padding(0);
			}
		}

		private bool glassAllowDrag;

		/// <summary>
		/// Gets or sets whether to allow dragging the form by clicking the glass-margin.
		/// </summary>
		[Description("Gets or sets whether to allow dragging the form by clicking the glass-margin.")]
		[Category("Vista")]
		public bool GlassAllowDrag
		{
			get
			{
				return glassAllowDrag;
			}
			set
			{
				glassAllowDrag = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GlassForm"/> class.
		/// </summary>
		public GlassForm()
		{
			glassMargin = new Padding(0);
			glassAllowDrag = true;
			// The right and bottom strips are measured from the edges, so they need a repaint on
			// every resize.
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// Updates the glass.
		/// </summary>
		protected virtual bool UpdateGlass()
		{
			// Returns false without calling DWM when glass is off; in the designer it only
			// invalidates, so DrawGlass shows the gray preview.
			if (!VistaEffects.IsGlassEnabled)
				return false;
			if (DesignMode)
			{
				Invalidate();
				return false;
			}
			Margins m = new Margins();
			m.Left = glassMargin.Left;
			m.Top = glassMargin.Top;
			m.Right = glassMargin.Right;
			m.Bottom = glassMargin.Bottom;
			// Uses Handle, so setting GlassMargin before the form is shown creates its window.
			VistaEffects.DwmExtendFrameIntoClientArea(Handle, ref m);
			Invalidate();
			return true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdateGlass();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Base painting runs first, so the glass fill is drawn over it.
			base.OnPaint(e);
			DrawGlass(e.Graphics);
		}

		protected virtual void DrawGlass(Graphics gr)
		{
			if (!VistaEffects.IsGlassEnabled)
				return;

			Color c = Color.Empty;

			if (DesignMode)
				c = Color.Gray;
			else
				c = Color.Black;

			Brush brGlass = new SolidBrush(c);

			try
			{
				if (GlassFullWindow)
				{
					gr.FillRectangle(brGlass, ClientRectangle);
				}
				else
				{
					gr.FillRectangles(brGlass, GetGlassRectangles());
				}
			}
			finally
			{
				if (brGlass != null)
					brGlass.Dispose();
			}
		}

		private Rectangle[] GetGlassRectangles()
		{
			// Strips are top, right, bottom and left, overlapping at the corners; a side of 0
			// gives an empty strip, and with a client width of 300 and Right 20 the right strip
			// starts at x 280.
			Rectangle[] rects = new Rectangle[4];

			// top
			rects[0] = new Rectangle(0, 0, Width, glassMargin.Top);
			rects[1] = new Rectangle(ClientRectangle.Width - glassMargin.Right, 0, glassMargin.Right, Height);
			rects[2] = new Rectangle(0, ClientRectangle.Height - glassMargin.Bottom, Width, glassMargin.Bottom);
			rects[3] = new Rectangle(0, 0, glassMargin.Left, Height);

			return rects;
		}

		protected override void WndProc(ref Message m)
		{
			// Base runs first so m.Result holds the default hit-test answer, and only HTCLIENT
			// answers are changed.
			base.WndProc(ref m);
			if (!GlassAllowDrag || !VistaEffects.IsGlassEnabled)
				return;

			const int WM_NCHITTEST = 0x0084;
			const int HTCLIENT = 1;
			const int HTCAPTION = 2;

			if (m.Msg == WM_NCHITTEST && (m.Result.ToInt32() == HTCLIENT))
			{
				int x = m.LParam.ToInt32();
				// LParam packs x in the low 16 bits and y in the high 16; the shift pair
				// sign-extends x, so 0x0000FFF6 gives -10 for points left of the primary screen.
				int iX = (x << 16 >> 16);
				int iY = (x >> 16);
				Point p = PointToClient(new Point(iX, iY));
				Rectangle[] rects = GetGlassRectangles();
				if (GlassFullWindow ||
					rects[0].Contains(p) || rects[1].Contains(p) ||
					rects[2].Contains(p) || rects[3].Contains(p))
				{
					// Answering HTCAPTION makes the system treat a press there as on the title
					// bar, so dragging moves the window.
					m.Result = new IntPtr(HTCAPTION);
				}
			}
		}
	}
}
