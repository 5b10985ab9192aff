/*
 * A plugin that puts a menu entry in the "Main.Admin" UI area which starts AutomaticLogin.exe from
 * the application directory. The constructor builds the menu item once and wires its click
 * handler. Enable adds the item only if the executable exists at that moment, and Disable removes
 * it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Library;
using Library.Plugins;

namespace BasicPlugins.BasicPlugins
{
    public class BasicPlugins : Plugin
    {
        private ToolStripMenuItem btnAutoLogin;

        public BasicPlugins()
        {
            Name = "Basic Plugins";
            Author = "Jordan Miller";
            Version = "1.0";
            Key = "Basic Plugins";

            btnAutoLogin = new ToolStripMenuItem("AutomaticLogin Creator");
            btnAutoLogin.Image = global::BasicPlugins.Properties.Resources.Login.ToBitmap();
            btnAutoLogin.Click += new EventHandler(btnAutoLogin_Click);
        }

        void btnAutoLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from starting the process is caught and discarded, so a failed
                // launch leaves the click with no visible effect.
                System.Diagnostics.Process.Start(Path.Combine(Paths.ApplicationDirectory, "AutomaticLogin.exe"));

            }
            catch { }
        }

        public override void Enable()
        {
            base.Enable();

            string alPath = Path.Combine(Paths.ApplicationDirectory, "AutomaticLogin.exe");
            // The file check runs on each Enable, so an executable copied in later shows up after
            // the plugin is enabled again.
            if (File.Exists(alPath))
                Engine.Instance.UI.AddObject("Main.Admin", btnAutoLogin);
        }

        public override void Disable()
        {
            base.Disable();
            // Removal runs whether or not Enable actually added the item.
            Engine.Instance.UI.RemoveObject("Main.Admin", btnAutoLogin);
        }
    }
}
