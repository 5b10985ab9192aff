using System.Windows.Forms;
namespace TorroFen.Forms.Vista.Wizards {
    public partial class AeroWizardStep : System.Windows.Forms.UserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // AeroWizardStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "AeroWizardStep";
            this.Padding = new System.Windows.Forms.Padding(0, 50, 0, 10);
            this.Size = new System.Drawing.Size(400, 300);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.AeroWizardStep_Paint);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
