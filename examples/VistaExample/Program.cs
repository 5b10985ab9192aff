/*
 * Builds a GlassForm and wires two CommandLinks. One shows a TaskDialog, the other runs a two-step
 * AeroWizard modally, and each writes its DialogResult into the label. RunWizard links the steps
 * both ways and renames its only button to Finish when the current step has no forward step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorroFen.Forms.Vista;
using TorroFen.Forms.Vista.TaskDialogs;
using TorroFen.Forms.Vista.Wizards;

namespace VistaExample
{
    /// <summary>
    /// Shows each control of TorroFen.Forms.Vista once: a glass form with a label, a tool strip,
    /// a banner text box and two command links, one for a task dialog and one for a wizard.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            // Only the top 40 pixels of the client area are glass; the other margins are 0.
            GlassForm form = new GlassForm { Text = "Vista Example", ClientSize = new Size(420, 330), StartPosition = FormStartPosition.CenterScreen, GlassMargin = new Padding(0, 40, 0, 0) };

            VistaToolStrip toolStrip = new VistaToolStrip { Dock = DockStyle.Top };
            toolStrip.Items.Add("File");
            toolStrip.Items.Add("Help");

            GlassLabel label = new GlassLabel { Text = "TorroFen Forms Vista", Dock = DockStyle.Top, Height = 40 };
            BannerTextBox banner = new BannerTextBox { BannerText = "Type a search term", Location = new Point(20, 90), Width = 380 };

            CommandLink taskLink = new CommandLink { Text = "Show a task dialog", Note = "Asks a question with Yes and No.", Location = new Point(20, 125), Size = new Size(380, 70) };
            taskLink.Click += delegate
            {
                // ShowDialog returns Yes or No, and that value is written into the label text.
                DialogResult r = new TaskDialog(form, "Vista Example", "Do you like it?", "The task dialog falls back to a message box.", TaskDialogButton.YesNo, TaskDialogIcon.Question).ShowDialog();
                label.Text = "Task dialog: " + r;
            };

            CommandLink wizardLink = new CommandLink { Text = "Open a wizard", Note = "Two steps, forward and back.", BulletIcon = BulletIcon.Shield, Location = new Point(20, 205), Size = new Size(380, 70) };
            wizardLink.Click += delegate { label.Text = "Wizard: " + RunWizard(form); };

            // The tool strip is added last, so it is docked first and sits above the label.
            form.Controls.AddRange(new Control[] { taskLink, wizardLink, banner, label, toolStrip });
            Application.Run(form);
        }

        static DialogResult RunWizard(IWin32Window owner)
        {
            AeroWizard wizard = new AeroWizard { Text = "Example Wizard" };
            AeroWizardStep first = new AeroWizardStep { Title = "First step", Dock = DockStyle.Fill };
            AeroWizardStep second = new AeroWizardStep { Title = "Second step", Dock = DockStyle.Fill };
            // The second step has no ForwardStep, and the NavigationChanged handler relies on that
            // to show Finish.
            first.ForwardStep = second;
            second.BackwardStep = first;
            wizard.pagesPanel.Controls.Add(first);
            wizard.pagesPanel.Controls.Add(second);

            Button next = new Button { Text = "Next" };
            next.Click += delegate { wizard.NavigateForeward(); };
            // When the second step is current, its null ForwardStep turns the button text into
            // "Finish"; on the first step it reads "Next".
            wizard.NavigationChanged += delegate { next.Text = wizard.CurrentStep.ForwardStep == null ? "Finish" : "Next"; };
            wizard.navigationPanel.Controls.Add(next);

            // The first step is made current before the dialog opens, and ShowDialog returns
            // whatever result the wizard closes with.
            wizard.ShowStep(first);
            return wizard.ShowDialog(owner);
        }
    }
}
