/*
 * Part of a user control that represents one wizard page. It links to its next and previous pages,
 * draws its title in the top padding, and raises the events the hosting AeroWizard relies on.
 * Setting ForwardStep or BackwardStep raises a change event, so the wizard can refresh its back
 * image. The wizard calls OnNavigateForward or OnNavigateBackward before moving, which lets
 * handlers cancel or redirect the move, and calls OnShown after making the page visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace TorroFen.Forms.Vista.Wizards {
    public partial class AeroWizardStep : System.Windows.Forms.UserControl {
        public AeroWizardStep() {
            this.InitializeComponent();
        }
        private AeroWizardStep forwardStep;
        private AeroWizardStep backwardStep;
        private string title;
        [Browsable(false)]
        public virtual bool CanForward {
            get {
                // Always true in this class; derived steps can override it.
                return true;
            }
        }
        [Browsable(false)]
        public virtual bool CanBackward {
            get {
                // AeroWizard reads this to choose between the disabled and the active back images.
                return (this.backwardStep != null);
            }
        }
        [Category("Wizard"), Description("Step that will be shown when navigating forward.")]
        public AeroWizardStep ForwardStep {
            get {
                return this.forwardStep;
            }
            set {
                this.forwardStep = value;
                // The event is raised on every assignment, including one that sets the same step
                // again.
                if ((this.ForewardStepChanged != null))
                    this.ForewardStepChanged(this, new EventArgs());
            }
        }
        [Category("Wizard"), Description("Step that will be shown when navigating backward.")]
        public AeroWizardStep BackwardStep {
            get {
                return this.backwardStep;
            }
            set {
                this.backwardStep = value;
                if ((this.BackwardStepChanged != null))
                    this.BackwardStepChanged(this, new EventArgs());
            }
        }
        [Category("Wizard"), Description("Title of this Wizard-Step.")]
        public string Title {
            get {
                return this.title;
            }
            set {
                this.title = value;
                // Invalidate makes the painted title follow the new value.
                this.Invalidate();
            }
        }
        [Browsable(false)]
        public AeroWizard Wizard {
            get {
                // The cast throws if the parent form is not an AeroWizard, and the result is null
                // while the step is on no form.
                return ((AeroWizard)(this.ParentForm));
            }
        }
        public event System.EventHandler Shown;
        public event EventHandler<ChangeStepEventArgs> NavigateForward;
        public event EventHandler<ChangeStepEventArgs> NavigateBackward;
        public event System.EventHandler ForewardStepChanged;
        public event System.EventHandler BackwardStepChanged;

        /// <summary>
        /// Handlers receive the same args object the wizard reads afterwards, so setting Cancel or
        /// Step here changes where the wizard goes.
        /// </summary>
        public virtual void OnNavigateForward(ChangeStepEventArgs e) {
            if ((this.NavigateForward != null))
                this.NavigateForward(this, e);
        }

        public virtual void OnNavigateBackward(ChangeStepEventArgs e) {
            if ((this.NavigateBackward != null))
                this.NavigateBackward(this, e);
        }

        public virtual void OnShown() {
            // Shown is suppressed for hidden steps and inside the designer.
            if (((this.Visible && !this.DesignMode)
                        && (this.Shown != null)))
                this.Shown(this, new EventArgs());
        }

        private void AeroWizardStep_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            // The title is drawn in a band that starts 19 pixels down and spans the full width, in
            // Segoe UI where available and Tahoma otherwise.
            using (Font font = new Font(VistaEffects.RunningOnVista ? "Segoe UI" : "Tahoma", 12))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(0x00, 0x33, 0x99)))
                e.Graphics.DrawString(this.Title
                    , font
                    , brush
                    , new RectangleF(0, 19, this.ClientSize.Width, this.ClientSize.Height - 38));
        }
    }
}
