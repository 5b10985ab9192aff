/*
 * A TextBox that draws a hint string over its empty client area when it holds no text and does not
 * have focus. After the native control handles each paint message, the hint is drawn on top
 * through a fresh Graphics. Entering or leaving the control invalidates it, so the next paint
 * either skips the hint or draws it again. The hint's font and color default to the box's own font
 * and the system gray-text color.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorroFen.Forms.Vista {
    public class BannerTextBox : TextBox {
        private string bannerText;
        private Font bannerFont;
        private Color bannerForeColor;

        [Description("The hint to display when the TextBox is not focused.")]
        [Category("Banner")]
        public string BannerText {
            get {
                return this.bannerText;
            }
            set {
                this.bannerText = value;
            }
        }
        [Description("The Font of the hint displayed by the TextBox.")]
        [Category("Banner")]
        public Font BannerFont {
            get {
                return this.bannerFont;
            }
            set {
                this.bannerFont = value;
            }
        }
        [Category("Banner"), Description("The color of the hint display by the TexBox.")]
        public Color BannerForeColor {
            get {
                return this.bannerForeColor;
            }
            set {
                this.bannerForeColor = value;
            }
        }

        public BannerTextBox() {
            BannerFont = this.Font;
            BannerForeColor = SystemColors.GrayText;
        }

        protected override void WndProc(ref Message m) {
            // The base call runs first so the native control finishes drawing before the banner
            // goes on top; drawing the banner before it would leave the native paint covering the
            // hint.
            base.WndProc(ref m);

            //A paint message coming? Handle it!
            if (m.Msg == 0x000F) {
                //Redraw
                using (Graphics gr = this.CreateGraphics())
                    PaintCueBanner(gr);
            }
        }

        private void PaintCueBanner(Graphics gr) {
            //If text there or focus the banner... Un draw the banner
            if (this.TextLength > 0 || this.Focused)
                return;

            // The hint area is inset 2 pixels on every side; for a 100x20 client area this gives
            // (2, 2, 96, 16). The Rectangle converts implicitly to RectangleF.
            RectangleF bannerRect = new Rectangle(2, 2, this.ClientSize.Width - 4, this.ClientSize.Height - 4);

            using (StringFormat sf = new StringFormat())
            using (SolidBrush back = new SolidBrush(this.BackColor))
            using (SolidBrush fore = new SolidBrush(this.BannerForeColor)) {
                sf.LineAlignment = StringAlignment.Center;

                // Filling with BackColor first clears what the native control drew there, so the
                // hint is not drawn over leftover pixels.
                gr.FillRectangle(back, bannerRect);
                gr.DrawString(this.BannerText, this.BannerFont, fore, bannerRect, sf);
            }
        }

        /// <summary>
        /// The repaint this triggers finds the control focused, so PaintCueBanner returns early and
        /// only the native paint remains, which takes the hint away; OnLeave reverses this.
        /// </summary>
        protected override void OnEnter(System.EventArgs e) {
            base.OnEnter(e);
            // redraw the cue banner
            this.Invalidate();
        }

        protected override void OnLeave(System.EventArgs e) {
            base.OnLeave(e);
            // redraw the cue banner
            this.Invalidate();
        }
    }
}
