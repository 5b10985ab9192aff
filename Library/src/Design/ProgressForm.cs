/*
 * A small dialog that starts its Worker as soon as it loads, passing WorkerArguments, and closes
 * itself when the work completes. The work itself comes only from DoWork handlers attached to the
 * public Worker, and WorkerArguments must be set before the form loads. Progress reports drive the
 * bar and, when their state is a string, replace the label text.
 */
#region Using Directives

using System;

using System.Windows.Forms;

#endregion

namespace Library.Design
{
    public class ProgressForm : Form
    {
        #region Field

        private System.ComponentModel.IContainer components;
        private ProgressBar progressBar1;
        private Label label1;

        #endregion

        #region Private

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.Worker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 31);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(334, 15);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(334, 31);
            this.label1.TabIndex = 1;
            this.label1.Text = "Please wait...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Worker
            // 
            this.Worker.WorkerReportsProgress = true;
            this.Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
            this.Worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.Worker_ProgressChanged);
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(334, 46);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ProgressForm";
            this.Load += new System.EventHandler(this.ProgressForm_Load);
            this.ResumeLayout(false);
        }

        #endregion
        #region Public

        public ProgressForm(string Titel)
        {
            InitializeComponent();
            this.Text = Titel;
        }

        private void ProgressForm_Load(object sender, EventArgs e)
        {
            Worker.RunWorkerAsync(WorkerArguments);
        }

        private void Worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // A percentage of 0 switches to a marquee bar for work of unknown length, and any
            // other value shows continuous progress, so 40 fills it to 40; the bar keeps its
            // default 0 to 100 range, so larger values throw.
            if (e.ProgressPercentage != 0)
            {
                progressBar1.Value = e.ProgressPercentage;
                progressBar1.Style = ProgressBarStyle.Continuous;
            }
            else
            {
                progressBar1.Value = 50;
                progressBar1.Style = ProgressBarStyle.Marquee;
            }
            if (e.UserState is string)
            {
                label1.Text = e.UserState as string;
            }
        }

        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Closes on every completion, whether the work succeeded, failed or was cancelled.
            Close();
        }
        #endregion

        #region Properties

        public System.ComponentModel.BackgroundWorker Worker;

        public object WorkerArguments { get; set; }

        #endregion
    }
}
