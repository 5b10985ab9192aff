using System.Drawing;

namespace TorroFen.Forms.Vista
{
	/// <summary>
	/// A label which works well with an glasm form.
	/// </summary>
	public class GlassLabel : System.Windows.Forms.Label
	{
		/// <summary>
		/// Initializes a new instance of <see cref="GlassLabel"/>
		/// </summary>
		public GlassLabel()
		{
			Padding = new System.Windows.Forms.Padding(10);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// The designer and systems without glass get the normal Label painting. Otherwise the
			// text is drawn glowing, centred on one line.
			if (DesignMode || !VistaEffects.IsGlassEnabled)
			{
				base.OnPaint(e);
				return;
			}
			else
			{
				VistaEffects.DrawGlowingText(e.Graphics,
					Text,
					Font,
					ClientRectangle,
					ForeColor,
					System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.SingleLine | System.Windows.Forms.TextFormatFlags.VerticalCenter
				);
			}
		}
	}
}
