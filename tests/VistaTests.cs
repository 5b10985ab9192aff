/*
 * Exercises the Vista-style controls under test conditions: wizard step navigation, agreement
 * between the glass margin and full-window properties, the TaskDialog fallback to a message box,
 * and painting each control into an offscreen bitmap. Env.Start runs before every test.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TorroFen.Forms.Vista;
using TorroFen.Forms.Vista.TaskDialogs;
using TorroFen.Forms.Vista.Wizards;
using Xunit;

namespace Tests
{
    public class VistaTests
    {
        public VistaTests()
        {
            Env.Start();
        }

        /// <summary>
        /// Builds a two-step wizard linked both ways and shows the first step; the out parameters
        /// let tests compare CurrentStep by reference.
        /// </summary>
        private static AeroWizard Wizard(out AeroWizardStep first, out AeroWizardStep second)
        {
            AeroWizard wizard = new AeroWizard();
            first = new AeroWizardStep { Title = "First" };
            second = new AeroWizardStep { Title = "Second" };
            first.ForwardStep = second;
            second.BackwardStep = first;
            wizard.pagesPanel.Controls.Add(first);
            wizard.pagesPanel.Controls.Add(second);
            wizard.ShowStep(first);
            return wizard;
        }

        [Fact]
        public void WizardMovesForwardBackCancelsAndFinishes()
        {
            AeroWizardStep first, second;
            AeroWizard wizard = Wizard(out first, out second);
            // CanBackward follows whether a BackwardStep is set.
            Assert.False(first.CanBackward);
            Assert.True(second.CanBackward);

            // NavigateForeward and NavigateBackward return false when the move happens and true
            // when a handler cancels it.
            Assert.False(wizard.NavigateForeward());
            Assert.Same(second, wizard.CurrentStep);
            Assert.False(wizard.NavigateBackward());
            Assert.Same(first, wizard.CurrentStep);
            // Going back from the first step leaves it current.
            wizard.NavigateBackward();
            Assert.Same(first, wizard.CurrentStep);

            first.NavigateForward += (s, e) => e.Cancel = true;
            Assert.True(wizard.NavigateForeward());
            Assert.Same(first, wizard.CurrentStep);

            // On the last step, forward navigation sets DialogResult to OK instead of moving on.
            wizard.ShowStep(second);
            Assert.Equal(DialogResult.None, wizard.DialogResult);
            wizard.NavigateForeward();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
        }

        [Fact]
        public void GlassFullWindowAndGlassMarginAgree()
        {
            GlassForm form = new GlassForm();
            form.GlassFullWindow = true;
            // Full-window glass is expressed as a margin of -1 on every side; any other margin
            // clears the flag, and turning it off gives a zero margin.
            Assert.Equal(new Padding(-1), form.GlassMargin);
            form.GlassMargin = new Padding(0, 40, 0, 0);
            Assert.False(form.GlassFullWindow);
            form.GlassFullWindow = false;
            Assert.Equal(new Padding(0), form.GlassMargin);
        }

        [Fact]
        public void TaskDialogFallsBackToAMessageBoxWithTheChosenButtons()
        {
            // With no Vista and no glass, ShowDialog takes the message box path.
            Assert.False(VistaEffects.RunningOnVista);
            Assert.False(VistaEffects.IsGlassEnabled);
            TaskDialog dialog = new TaskDialog("Title", "Instruction", "Content", TaskDialogButton.YesNo, TaskDialogIcon.Question);
            DialogResult result = DialogResult.None;
            // Env.Dialogs answers the box with No and returns the texts shown; the fallback text
            // joins title, instruction and content, and carriage returns are dropped before
            // comparing.
            var shown = Env.Dialogs(() => result = dialog.ShowDialog(), answer: DialogResult.No);
            Assert.Equal(DialogResult.No, result);
            Assert.Equal("Title: Instruction\n\nContent", shown.Single().Replace("\r", ""));
        }

        /// <summary>The controls paint their own way here, with the images of their resources.</summary>
        [Fact]
        public void ControlsPaintWithTheirResources()
        {
            AeroWizardStep first, second;
            Control[] controls = { new CommandLink { Text = "Caption", Note = "Note", Size = new Size(200, 60) }, new CommandLink { BulletIcon = BulletIcon.Shield }, Wizard(out first, out second), new GlassLabel { Text = "Label" }, new VistaToolStrip() };
            foreach (Control control in controls)
            {
                using (Bitmap bitmap = new Bitmap(300, 200))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // OnPaint is protected, so it is invoked through reflection with a Graphics
                    // drawing on a 300x200 bitmap; the test passes if no control throws while
                    // painting.
                    control.GetType().GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 300, 200)) });
                }
            }
        }
    }
}
