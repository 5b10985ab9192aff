/*
 * Provides a button shown as a command link. When VistaEffects.RunningOnVista is true outside the
 * designer, the native control draws itself: CreateParams adds a style bit, and the Note and
 * BulletIcon setters send window messages. Otherwise the button paints itself. Mouse handlers move
 * a private State between Default, Hover and Selected and invalidate. OnPaint then picks the fill,
 * outline, bullet image and text color from that state. The note and bulletIcon fields are stored
 * on both paths, so the getters always return the last value set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace TorroFen.Forms.Vista
{
	/// <summary>
	/// Selects the image drawn left of the caption when the button paints itself; on Vista, Shield
	/// also turns on the native shield through a message.
	/// </summary>
	public enum BulletIcon
	{
		Arrow = 0,
		Shield = 1,
	}

	public class CommandLink : Button
	{
		private string note;

		/// <summary>
		/// An optional description underneath the caption.
		/// </summary>
		[Category("Vista")]
		[Description("An optional description underneath the caption.")]
		public string Note
		{
			get
			{
				return note;
			}
			set
			{
				note = value;
				// On Vista the note is also pushed to the native control through Handle, which
				// creates the window if it does not exist yet; the setter never invalidates, so on
				// the self-painted path the new text shows at the next repaint.
				if (VistaEffects.RunningOnVista && !DesignMode)
					VistaEffects.SendMessage(Handle,
						/*BCM_SETNOTE*/ (0x1600 + 9), IntPtr.Zero, note);
			}
		}

		/// <summary>
		/// The caption of this CommandLink.
		/// </summary>
		[Description("The caption of this CommandLink.")]
		[Category("Vista")]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		private BulletIcon bulletIcon = BulletIcon.Arrow;
		
		/// <summary>
		/// The icon displayed next to the caption.
		/// </summary>
		[Description("The icon displayed next to the caption.")]
		[Category("Vista")]
		public BulletIcon BulletIcon
		{
			get
			{
				return bulletIcon;
			}
			set
			{
				bulletIcon = value;
				// The message carries string.Empty for Shield and null for Arrow as its final
				// argument.
				if (VistaEffects.RunningOnVista && !DesignMode)
					VistaEffects.SendMessage(Handle,
						/*BCM_SETSHIELD*/ (0x1600 + 12), IntPtr.Zero, (value == BulletIcon.Shield) ? string.Empty : null);
			}
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CommandLink"/>
		/// </summary>
		public CommandLink()
		{
			// FlatStyle.System hands drawing to the native control, so on this path no mouse
			// handlers are attached and OnPaint defers to base.
			if (VistaEffects.RunningOnVista && !DesignMode)
			{
				FlatStyle = FlatStyle.System;
				return;
			}

			// Turning off the visual-style background makes BackColor take effect, and OnPaint
			// fills with BackColor in the Default state.
			UseVisualStyleBackColor = false;
			if (Parent != null)
				BackColor = Parent.BackColor;
			FlatStyle = FlatStyle.Standard;
			MouseEnter += new EventHandler(CommandLink_MouseEnter);
			MouseLeave += new EventHandler(CommandLink_MouseLeave);
			MouseDown += new MouseEventHandler(CommandLink_MouseDown);
			MouseUp += new MouseEventHandler(CommandLink_MouseUp);
		}

		/// <summary>
		/// Visual state used only by the self-painted path.
		/// </summary>
		enum CommandLinkState
		{
			Default = 0,
			Hover = 1,
			Selected = 2,
		}

		CommandLinkState State;

		void CommandLink_MouseLeave(object sender, EventArgs e)
		{
			State = CommandLinkState.Default;
			Invalidate();
		}

		void CommandLink_MouseEnter(object sender, EventArgs e)
		{
			State = CommandLinkState.Hover;
			Invalidate();
		}

		void CommandLink_MouseDown(object sender, MouseEventArgs e)
		{
			State = CommandLinkState.Selected;
			Invalidate();
		}

		void CommandLink_MouseUp(object sender, MouseEventArgs e)
		{
			// MouseUp returns to Default even while the pointer is still over the button, so the
			// hover look comes back only on the next MouseEnter.
			State = CommandLinkState.Default;
			Invalidate();
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams c = base.CreateParams;
				const int BS_COMMANDLINK = 0xE;
				// CreateParams is read when the window is created, so the command-link style bit
				// is added only then, and only on Vista outside the designer.
				if (VistaEffects.RunningOnVista && !DesignMode)
					c.Style |= BS_COMMANDLINK;
				return c;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (VistaEffects.RunningOnVista && !DesignMode)
			{
				base.OnPaint(e);
				return;
			}
			Rectangle r = ClientRectangle;
			// Shrinks the rectangle by one so outline lines drawn at its right and bottom edges
			// stay inside the client area; a 200x60 client gives x 0..199 and y 0..59.
			r.Width -= 1; r.Height -= 1;
			Pen pLine = null;
			Brush bBack = null;
			if (State == CommandLinkState.Hover)
			{
				bBack = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle,
					BackColor,
					Color.FromArgb(246, 246, 246), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
				pLine = new Pen(Color.FromArgb(198, 198, 198));
			}
			else if (State == CommandLinkState.Selected)
			{
				pLine = new Pen(Color.FromArgb(173, 173, 173));
				bBack = new SolidBrush(Color.FromArgb(242, 242, 242));
			}
			else
			{
				// In the Default state an outline is drawn only while the button has focus;
				// without focus pLine stays null and the outline block is skipped.
				if (Focused)
					pLine = new Pen(Color.FromArgb(192, 233, 243));
				bBack = new SolidBrush(BackColor);
			}
			e.Graphics.FillRectangle(bBack, ClientRectangle);
			bBack.Dispose();
			if (pLine != null)
			{
				pLine.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
				// The eight lines trace four edges inset 2 px from each corner, joined by 2 px
				// diagonals, giving chamfered corners.
				e.Graphics.DrawLine(pLine, r.X + 2, r.Y, r.X + r.Width - 2, r.Y);
				e.Graphics.DrawLine(pLine, r.X + r.Width - 2, r.Y, r.X + r.Width, r.Y + 2);
				e.Graphics.DrawLine(pLine, r.X + r.Width, r.Y + 2, r.X + r.Width, r.Y + r.Height - 2);
				e.Graphics.DrawLine(pLine, r.X + r.Width, r.Y + r.Height - 2, r.X + r.Width - 2, r.Y + r.Height);
				e.Graphics.DrawLine(pLine, r.X + r.Width - 2, r.Y + r.Height, r.X + 2, r.Y + r.Height);
				e.Graphics.DrawLine(pLine, r.X + 2, r.Y + r.Height, r.X, r.Y + r.Height - 2);
				e.Graphics.DrawLine(pLine, r.X, r.Y +r.Height - 2, r.X, r.Y + 2);
				e.Graphics.DrawLine(pLine, r.X, r.Y + 2, r.X + 2, r.Y);
				pLine.Dispose();
			}

			Image img = null;
			// Only the arrow has a separate hover image; Shield uses one image in every state.
			if (BulletIcon == BulletIcon.Arrow)
			{
				if (State == CommandLinkState.Hover)
					img = CommandLinkResources.ArrorHover;
				else
					img = CommandLinkResources.Arrow;
			}
			else
			{
				img = CommandLinkResources.Shield;
			}

			// The icon is always drawn 16x16 at (10,13), whatever the button's size.
			e.Graphics.DrawImage(img, new Rectangle(10, 13, 16, 16));

			Color c = Color.Empty;
			// The text is one color in Default and another in both Hover and Selected.
			if (State == CommandLinkState.Default)
				c = Color.FromArgb(21, 28, 85);
			else
				c = Color.FromArgb(7, 74, 229);

			// The fonts take only the family from Font, at fixed sizes of 12 and 9 points, so
			// changing Font.Size has no effect here.
			using (Font fText = new Font(Font.FontFamily, 12f))
			using (Font fNote = new Font(Font.FontFamily, 9f))
			using (SolidBrush bText = new SolidBrush(c))
			{
				e.Graphics.DrawString(Text, fText, bText, 27, 10);
				RectangleF rNote = new RectangleF();
				rNote.X = 33;
				rNote.Y = 36;
				// The note box runs from (33,36) to 5 px inside the right and bottom of r; with r
				// 199x59 it is 161 wide and 18 high, and DrawString wraps the note within it.
				rNote.Width = r.Width - rNote.X - 5;
				rNote.Height = r.Height - rNote.Y - 5;
				e.Graphics.DrawString(Note, fNote, bText, rNote);
			}
		}
	}
}
