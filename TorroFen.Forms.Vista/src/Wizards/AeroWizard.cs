/*
 * A fixed-size form that shows one wizard step at a time in a fill-docked panel, above a bottom
 * navigation panel, with a 40-pixel top padding that serves as a header. ShowStep makes a single
 * step visible and moves the subscriptions for its link-change events, so UpdateNavigation
 * repaints the back image and raises NavigationChanged. NavigateForeward and NavigateBackward let
 * the current step cancel or redirect a move through ChangeStepEventArgs, and moving forward with
 * no next step closes the form with OK. When glass is on, Load turns the header into extended
 * frame. The header paint draws a back button whose image follows the mouse handlers, and WndProc
 * makes the rest of the header act as title bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorroFen.Forms.Vista.Wizards {
    public class AeroWizard : System.Windows.Forms.Form {
        /// <summary>
        /// Every child of this panel is enumerated as an AeroWizardStep in ShowStep, so a child of
        /// any other type makes that loop throw an InvalidCastException.
        /// </summary>
        public System.Windows.Forms.Panel pagesPanel;
        public NavigationPanel navigationPanel;
        private AeroWizardStep currentStep;
        /// <summary>
        /// Moves between Normal, Hover and Down through the mouse handlers, and decides which back
        /// image PaintHeader draws.
        /// </summary>
        private BackButtonState backButtonState;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AeroWizard));
            this.pagesPanel = new System.Windows.Forms.Panel();
            this.navigationPanel = new NavigationPanel();
            this.SuspendLayout();
            // 
            // pagesPanel
            // 
            this.pagesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pagesPanel.Location = new System.Drawing.Point(0, 40);
            this.pagesPanel.Name = "pagesPanel";
            this.pagesPanel.Padding = new System.Windows.Forms.Padding(35, 0, 25, 0);
            this.pagesPanel.Size = new System.Drawing.Size(594, 294);
            this.pagesPanel.TabIndex = 1;
            this.pagesPanel.TabStop = true;
            // 
            // navigationPanel
            // 
            this.navigationPanel.AutoSize = true;
            this.navigationPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.navigationPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.navigationPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.navigationPanel.Location = new System.Drawing.Point(0, 334);
            this.navigationPanel.MinimumSize = new System.Drawing.Size(0, 40);
            this.navigationPanel.Name = "navigationPanel";
            this.navigationPanel.Padding = new System.Windows.Forms.Padding(0, 6, 10, 5);
            this.navigationPanel.Size = new System.Drawing.Size(594, 40);
            this.navigationPanel.TabIndex = 0;
            this.navigationPanel.WrapContents = false;
            // 
            // AeroWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 374);
            this.Controls.Add(this.pagesPanel);
            this.Controls.Add(this.navigationPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "AeroWizard";
            this.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "My First Wizard";
            this.Load += new System.EventHandler(this.AeroWizard_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(AeroWizard_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(AeroWizard_MouseDown);
            this.MouseLeave += new System.EventHandler(AeroWizard_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(AeroWizard_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public AeroWizardStep CurrentStep {
            get {
                return this.currentStep;
            }
            set {
                this.currentStep = value;
            }
        }
        /// <summary>
        /// The back image is 29x27, placed 2 pixels from the left and centered on the header. With
        /// Padding.Top = 40, y = 20 - 13 = 7, so it spans rows 7 to 33.
        /// </summary>
        private Rectangle BackImageRectangle {
            get {
                return new Rectangle(2, this.Padding.Top / 2 - 13, 29, 27);
            }
        }

        public event System.EventHandler NavigationChanged;
        private System.ComponentModel.IContainer components = null;

        public AeroWizard() {
            InitializeComponent();
        }

        /// <summary>
        /// Unsubscribing from the old step first keeps its later link changes from refreshing this
        /// form. The step must not be null, because its events are subscribed further down.
        /// </summary>
        public void ShowStep(AeroWizardStep step) {
            if ((this.currentStep != null)) {
                this.currentStep.ForewardStepChanged -= new EventHandler(this.UpdateNavigation);
                this.currentStep.BackwardStepChanged -= new EventHandler(this.UpdateNavigation);
            }

            this.currentStep = step;

            foreach (AeroWizardStep s in this.pagesPanel.Controls) {
                if ((s == step))
                    s.Visible = true;
                else
                    s.Visible = false;
            }

            this.currentStep.ForewardStepChanged += new EventHandler(this.UpdateNavigation);
            this.currentStep.BackwardStepChanged += new EventHandler(this.UpdateNavigation);
            // Refreshes at once, because the new step's back availability may differ from the old
            // step's.
            this.UpdateNavigation(this, new EventArgs());

            // OnShown raises Shown only when the step is visible, so it has to come after the
            // visibility loop.
            step.OnShown();
            step.Focus();
        }

        private void UpdateNavigation(object sender, EventArgs e) {
            this.Invalidate(this.BackImageRectangle);

            if ((this.NavigationChanged != null))
                this.NavigationChanged(this, new EventArgs());
        }

        /// <summary>
        /// Returns true when the step's handler cancelled the move. The handler may also replace
        /// e.Step to redirect it. A null target finishes the wizard.
        /// </summary>
        public bool NavigateForeward() {
            ChangeStepEventArgs e = new ChangeStepEventArgs(this.currentStep.ForwardStep);
            this.currentStep.OnNavigateForward(e);

            if ((!e.Cancel)) {
                if ((e.Step != null))
                    this.ShowStep(e.Step);
                else {
                    // DialogResult is set before Close so that a caller using ShowDialog receives
                    // OK.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }

            return e.Cancel;
        }

        /// <summary>
        /// Unlike the forward direction, a null target does nothing here: the form stays on the
        /// current step.
        /// </summary>
        public bool NavigateBackward() {
            ChangeStepEventArgs e = new ChangeStepEventArgs(this.currentStep.BackwardStep);
            this.currentStep.OnNavigateBackward(e);

            if (e.Step != null && (!e.Cancel)) {
                this.ShowStep(e.Step);
            }

            return e.Cancel;
        }

        protected virtual void InitializeGlass() {
            //Disable glass on the dialog
            if (this.DesignMode || !VistaEffects.IsGlassEnabled)
                return;

            //Disable the WM_DRAWTEXT rendering and icon
            WindowThemeOptions twto = new WindowThemeOptions();
            // Flags gives the values and Mask selects which options they apply to; both name the
            // caption text and the icon, so the theme draws neither and PaintHeader draws its own.
            twto.Flags = VistaEffects.WTNCA_NODRAWCAPTION | VistaEffects.WTNCA_NODRAWICON;
            twto.Mask = VistaEffects.WTNCA_NODRAWCAPTION | VistaEffects.WTNCA_NODRAWICON;
            VistaEffects.SetWindowThemeAttribute(Handle, WindowThemeAttributeType.WTA_NONCLIENT, ref twto, (uint)Marshal.SizeOf(typeof(WindowThemeOptions)));

            //To the glass!
            Margins m = new Margins();
            // Only the top edge is extended, by the header height, so glass covers exactly the
            // header band.
            m.Top = this.Padding.Top;
            m.Left = 0;
            m.Right = 0;
            m.Bottom = 0;
            VistaEffects.DwmExtendFrameIntoClientArea(Handle, ref m);

            //Background
            this.pagesPanel.BackColor = Color.White;
        }

        protected override void OnPaint(PaintEventArgs e) {
            //Paint base raising
            base.OnPaint(e);

            //Choose the way of header painting
            this.PaintHeader(e.Graphics);
        }

        /// <summary>
        /// Paints the header of the wizard
        /// </summary>
        protected virtual void PaintHeader(Graphics gr) {
            //Get head rect
            Rectangle head = new Rectangle(0, 0, this.ClientSize.Width, this.Padding.Top);

            //Paint the background
            if (!this.DesignMode && VistaEffects.IsGlassEnabled) {
                // In the extended-frame area, black pixels are composed as glass, so this fill
                // shows the glass through the header.
                gr.FillRectangle(Brushes.Black, head);
            }

            //Prepare the images
            Image back = null;
            // The disabled image is used whenever there is no step or it cannot go back, whatever
            // the mouse state.
            if (this.CurrentStep == null || (!this.CurrentStep.CanBackward))
                back = AeroWizardResources.BackDisabled;
            else {
                //Back button hasn't handler? Use the normal one
                if (this.backButtonState == BackButtonState.Normal)
                    back = AeroWizardResources.Back;
                else if (this.backButtonState == BackButtonState.Hover)
                    back = AeroWizardResources.BackHover;
                else if (this.backButtonState == BackButtonState.Down)
                    back = AeroWizardResources.BackDown;
            }

            //Paint the "Back" button
            gr.DrawImage(back, this.BackImageRectangle);

            //Paint the icon
            using (Icon icon = new Icon(Icon, 16, 16))
                gr.DrawIcon(icon, new Rectangle(back.Width + 16 - 9, head.Height / 2 - 8, 16, 16));
            
            //Get the text rectangle
            Rectangle textRect = new Rectangle(back.Width + 7 + 16 + 7, 0, head.Width - back.Width - 7 - 16 - 7 - 10, head.Height);
            
            //Text painting
            if (!this.DesignMode && VistaEffects.IsGlassEnabled) {
                using (Font f = new Font("Segoe UI", 9, FontStyle.Regular))
                    VistaEffects.DrawGlowingText(gr, this.Text, f, textRect, SystemColors.ActiveCaptionText, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            } else {
                //Prepare it
                using (StringFormat sf = new StringFormat()) {
                    sf.LineAlignment = StringAlignment.Center;

                    //Text painting
                    gr.DrawString(Text, this.Font, Brushes.Black, textRect, sf);
                }
            }
            
            //Draw the dark lines
            if (!VistaEffects.IsGlassEnabled)
                gr.DrawLine(SystemPens.ControlDarkDark, new Point(head.Top, head.Bottom - 1), new Point(head.Right, head.Bottom - 1));
        }

        protected override void WndProc(ref Message m) {
            //Do standard raising
            base.WndProc(ref m);

            //Only vista can do it
            if (!VistaEffects.IsGlassEnabled)
                return;

            //Is NCHITTEST? <3
            if (m.Msg == 0x84 && m.Result.ToInt32() == 1) {
                // LParam packs the screen coordinates, with x in the low 16 bits and y in the high
                // 16. Shifting left and then arithmetically right sign-extends x, so c =
                // 0x0005FFFE gives x = -2 and y = 5.
                int c = m.LParam.ToInt32();
                int x = (c << 16) >> 16;
                int y = c >> 16;

                Point tc = this.PointToClient(new Point(x, y));
                // Header points outside the back image are answered with 2 (HTCAPTION), so they
                // drag the window like a title bar. The back image stays client area, so its mouse
                // events still arrive.
                if (tc.Y <= this.Padding.Top && !BackImageRectangle.Contains(tc)) {
                    //Run it as in client area
                    m.Result = new IntPtr(2);

                    //Do the MouseLeave
                    AeroWizard_MouseLeave(this, new EventArgs());
                }
            }
        }

        private void AeroWizard_MouseMove(object sender, MouseEventArgs e) {
            //Back button rect
            Rectangle bbr = this.BackImageRectangle;

            //Change BackButtonState
            if (bbr.Contains(e.Location)) {
                // Invalidates only when the state actually changes, so ordinary mouse movement
                // does not repaint. Leaving the image also drops a Down state, so releasing
                // outside it does not navigate.
                if (this.backButtonState == BackButtonState.Normal) {
                    this.backButtonState = BackButtonState.Hover;
                    this.Invalidate(BackImageRectangle);
                }
            } else {
                if (this.backButtonState != BackButtonState.Normal) {
                    this.backButtonState = BackButtonState.Normal;
                    this.Invalidate(BackImageRectangle);
                }
            }
        }

        private void AeroWizard_MouseDown(object sender, MouseEventArgs e) {
            // Down is reachable only from Hover, so a press that starts away from the back image
            // never arms it.
            if (this.backButtonState == BackButtonState.Hover) {
                this.backButtonState = BackButtonState.Down;
                this.Invalidate(BackImageRectangle);
            }
        }

        private void AeroWizard_MouseUp(object sender, MouseEventArgs e) {
            // Navigation happens only when the press and the release both land on the image. The
            // state is reset before navigating, and the cancel result is not used.
            if (this.backButtonState == BackButtonState.Down) {
                this.backButtonState = BackButtonState.Normal;
                this.NavigateBackward();

                this.Invalidate(BackImageRectangle);
            }
        }

        private void AeroWizard_MouseLeave(object sender, EventArgs e) {
            if (this.backButtonState != BackButtonState.Normal) {
                this.backButtonState = BackButtonState.Normal;
                this.Invalidate(this.BackImageRectangle);
            }
        }

        private void AeroWizard_Load(object sender, EventArgs e) {
            // Glass setup runs on Load, because it needs the window handle.
            this.InitializeGlass();
        }
    }
}
