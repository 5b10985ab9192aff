/*
 * A flow panel for the wizard's bottom buttons that sizes itself to its contents with a 30-pixel
 * minimum height. It paints itself as a plain control-colored surface with a dark line along its
 * top edge.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorroFen.Forms.Vista.Wizards {
    [Designer("System.Windows.Forms.Design.PanelDesigner")]
    public class NavigationPanel : FlowLayoutPanel
    {
        public NavigationPanel()
        {
            //Initialize this control
            Padding = new Padding(0, 6, 5, 10);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            MinimumSize = new Size(0, 30);
        }
        /// <summary>
        /// Base OnPaint is not called, so handlers attached to this panel's Paint event do not run.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            //Clear the panel
            e.Graphics.Clear(SystemColors.Control);

            //Draw the horyzontal line on the upper
            e.Graphics.DrawLine(SystemPens.ControlDark, new Point(0, 0), new Point(ClientSize.Width, 0));
        }
    }
}
