/*
 * Shows a fixed-size modal about box listing the component's developers with their mail addresses.
 * A right click on a row hands that row's address to the system as a mailto link.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Imaging;

namespace zalreRex.ComponentLibrary.Info {
    public class componentInfo {

        /// <summary>
        /// Each call builds a fresh dialog and blocks until the user closes it. The using block
        /// then disposes it.
        /// </summary>
        public static void launchAboutDialog() {
            using (aboutDialog _ad = new aboutDialog()) {
                _ad.ShowDialog();
            }
        }

    }

    class aboutDialog : Form {
        private ListView lvDeveloper;
        private ColumnHeader cName;
        private ColumnHeader cMail;
        private PictureBox pictureBox1;
        private Label label1;
        private ToolTip toolInformer;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public aboutDialog() {
            InitializeComponent();
        }

        /// <summary>
        /// Only a right button press on a row acts. GetItemAt hit-tests the cursor and returns null
        /// over empty space, so a click below the last row does nothing.
        /// </summary>
        private void lvDeveloper_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                ListViewItem itm = lvDeveloper.GetItemAt(e.X, e.Y);

                if (itm != null) {
                    //Mailtool starten
                    Process.Start("mailto:" + itm.SubItems[1].Text);
                }
            }
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // components owns the tooltip created in InitializeComponent, so disposing it releases
            // that tooltip along with the form.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "Anna Beispiel",
            "anna@mail.example"}, -1);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "Bernd Muster",
            "bernd@mail.example"}, -1);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new string[] {
            "Carla Probe",
            "carla@mail.example"}, -1);
            this.lvDeveloper = new System.Windows.Forms.ListView();
            this.cName = new System.Windows.Forms.ColumnHeader();
            this.cMail = new System.Windows.Forms.ColumnHeader();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolInformer = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lvDeveloper
            // 
            this.lvDeveloper.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cName,
            this.cMail});
            this.lvDeveloper.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lvDeveloper.FullRowSelect = true;
            this.lvDeveloper.GridLines = true;
            this.lvDeveloper.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.lvDeveloper.Location = new System.Drawing.Point(0, 99);
            this.lvDeveloper.Name = "lvDeveloper";
            this.lvDeveloper.Size = new System.Drawing.Size(404, 140);
            this.lvDeveloper.TabIndex = 0;
            this.toolInformer.SetToolTip(this.lvDeveloper, "Sie können mit einem Rechtsklick auf einen Entwickler, eine eMail versenden.");
            this.lvDeveloper.UseCompatibleStateImageBehavior = false;
            this.lvDeveloper.View = System.Windows.Forms.View.Details;
            this.lvDeveloper.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvDeveloper_MouseDown);
            // 
            // cName
            // 
            this.cName.Text = "Name";
            this.cName.Width = 203;
            // 
            // cMail
            // 
            this.cMail.Text = "eMail";
            this.cMail.Width = 197;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(404, 72);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 86);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(186, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Die Entwickler der Komponente:";
            // 
            // aboutDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 239);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lvDeveloper);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "aboutDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Über ComponentLibrary ...";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
