/*
 * Holds the text, buttons and icon of a message, and shows it either as a native task dialog or as
 * a classic MessageBox. ShowDialog picks between them using VistaEffects.RunningOnVista. The task
 * dialog path passes the enum values straight to the native call and maps the returned button id
 * back to a DialogResult. The fallback path translates each enum value to its nearest MessageBox
 * equivalent. The constructors chain, each adding to the shorter form, so Title equals the main
 * instruction unless the three-argument or a longer form supplies one.
 */
using System;
using System.Windows.Forms;

namespace TorroFen.Forms.Vista.TaskDialogs {
    public class TaskDialog {
        private IWin32Window owner;
        private string title;
        private string mainInstruction;
        private string content;
        private TaskDialogButton buttons;
        private TaskDialogIcon icon; 
        
        public IWin32Window Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string Title {
            get { return this.title; }
            set { this.title = value; }
        }

        public string MainInstruction {
            get { return this.mainInstruction; }
            set { this.mainInstruction = value; }
        }

        public string Content {
            get { return this.content; }
            set { this.content = value; }
        }

        public TaskDialogButton Buttons {
            get { return this.buttons; }
            set { this.buttons = value; }
        }

        public TaskDialogIcon Icon {
            get { return this.icon; }
            set { this.icon = value; }
        }

        public TaskDialog(string mainInstruction)
        {
            //Initialize everything
            this.MainInstruction = mainInstruction;
            // This is only a default: the constructors that take a title run their own body after
            // this one and overwrite it.
            this.Title = this.MainInstruction;
        }

        public TaskDialog(string mainInstruction, string content)
            : this(mainInstruction)
        {
            //Initialize everything
            this.Content = content;
        }

        public TaskDialog(string title, string mainInstruction, string content)
            : this(mainInstruction, content)
        {
            //Initialize everything
            this.Title = title;
        }

        public TaskDialog(string title, string mainInstruction, string content, TaskDialogButton buttons, TaskDialogIcon icon)
            : this(title, mainInstruction, content)
        {
            //Initialize everything
            this.Buttons = buttons;
            this.Icon = icon;
        }
        
        public TaskDialog(IWin32Window owner, string title, string mainInstruction, string content, TaskDialogButton buttons, TaskDialogIcon icon)
            :this(title, mainInstruction, content, buttons, icon)
        {
            this.Owner = owner;
        }

        public DialogResult ShowDialog() {
            //Handle if task dialogs aren't supported
            if (VistaEffects.RunningOnVista)
                return ShowTaskDialog();
            else
                return ShowMessageBox();
        }

        private DialogResult ShowMessageBox() {
            //The button
            MessageBoxButtons button = MessageBoxButtons.OK;
            // Any Buttons value not matched below keeps the OK default. A lone Retry becomes
            // RetryCancel because MessageBox offers no Retry-only set.
            if (this.Buttons == TaskDialogButton.OKCancel)
                button = MessageBoxButtons.OKCancel;
            else if (this.Buttons == TaskDialogButton.Retry || this.Buttons == TaskDialogButton.RetryCancel)
                button = MessageBoxButtons.RetryCancel;
            else if (this.Buttons == TaskDialogButton.YesNo)
                button = MessageBoxButtons.YesNo;
            else if (this.Buttons == TaskDialogButton.YesNoCancel)
                button = MessageBoxButtons.YesNoCancel;

            //The icon
            MessageBoxIcon icon = MessageBoxIcon.None;
            // Shield has no MessageBox counterpart and is shown as Exclamation; any other
            // unmatched value shows no icon.
            if (this.Icon == TaskDialogIcon.Information)
                icon = MessageBoxIcon.Information;
            else if (this.Icon == TaskDialogIcon.Question)
                icon = MessageBoxIcon.Question;
            else if (this.Icon == TaskDialogIcon.Error)
                icon = MessageBoxIcon.Hand;
            else if (this.Icon == TaskDialogIcon.Warning || this.Icon == TaskDialogIcon.Shield)
                icon = MessageBoxIcon.Exclamation;

            //Show the MessageBox and return it result
            return MessageBox.Show(this.Owner, this.MainInstruction + Environment.NewLine + Environment.NewLine + this.Content, this.Title, button, icon);
        }

        private DialogResult ShowTaskDialog() {
            // With no owner, a zero handle is passed, so the native dialog has no parent window.
            IntPtr ownerHandle = IntPtr.Zero;
            if (Owner != null)
                ownerHandle = Owner.Handle;

            int button = 0;
            // The enum values are handed over as their raw numbers, as the button flags and as the
            // icon, so the numeric values of TaskDialogButton and TaskDialogIcon are what the
            // native call interprets.
            VistaEffects.TaskDialog(ownerHandle, IntPtr.Zero, this.Title, this.MainInstruction, this.Content, (IntPtr)(int)Buttons, (int)Icon, out button);

            // The returned ids follow the standard Win32 command ids (1 OK, 2 Cancel, 4 Retry, 6
            // Yes, 7 No), and 0 means no button. Any other id falls through to Abort.
            if (button == 2) return DialogResult.Cancel;
            else if (button == 7) return DialogResult.No;
            else if (button == 0) return DialogResult.None;
            else if (button == 1) return DialogResult.OK;
            else if (button == 4) return DialogResult.Retry;
            else if (button == 6) return DialogResult.Yes;
            else return DialogResult.Abort;
        }
    }
}
