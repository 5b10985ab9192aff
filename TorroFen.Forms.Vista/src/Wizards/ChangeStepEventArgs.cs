/*
 * Carries the step a navigation will move to and a cancel flag, both writable, so handlers of a
 * step's navigate events can stop or redirect the move.
 */
namespace TorroFen.Forms.Vista.Wizards {
    public class ChangeStepEventArgs : System.EventArgs {
        private AeroWizardStep step;
        private bool cancel;
        public AeroWizardStep Step {
            get {
                return this.step;
            }
            set {
                this.step = value;
            }
        }
        public bool Cancel {
            get {
                return this.cancel;
            }
            set {
                this.cancel = value;
            }
        }
        public ChangeStepEventArgs() {
        }
        /// <summary>
        /// Cancel starts false.
        /// </summary>
        public ChangeStepEventArgs(AeroWizardStep step)
            : this() {
            this.step = step;
        }
    }
}
