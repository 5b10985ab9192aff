/*
 * Exports the time entries selected in the Times list to an XML file. A click asks for a target
 * path, reads the selected IDs from the UI, loads each entry from the database and writes one Time
 * element per ID under a Times root, then tries to open the saved file. Install and DeInstall
 * insert and delete four right records named after the plugin. Enable and Disable add and remove
 * the menu item in the "Times.Plugins" area.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using Library;
using Library.Definitions;
using System.Linq;
using Library.Plugins;

namespace BasicPlugins.XMLExport
{
    public class XMLExportPlugin : Plugin
    {
        private ToolStripMenuItem btnExportTimes;

        public XMLExportPlugin()
        {
            Name = "XML Export";
            Author = "Jordan Miller";
            Version = "1.0";
            Key = "XMLExport";

            // BUTTONS
            btnExportTimes = new ToolStripMenuItem("Liste Exportieren");
            btnExportTimes.Click += new EventHandler(btnExportTimes_Click);
        }

        private void btnExportTimes_Click(object sender, EventArgs e)
        {
            string fileName;
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.DefaultExt = "xml";
                // ToFileTime changes from moment to moment, so repeated exports get different
                // default names.
                sfd.FileName = "Time Export " + DateTime.Now.ToFileTime().ToString() + ".xml";
                // Cancelling returns before any database or file work is done.
                if (sfd.ShowDialog() != DialogResult.OK)
                    return;
                fileName = sfd.FileName;
            }

            // The Time elements follow the order of this ID list.
            List<Guid> selected = Engine.Instance.UI.GetResponse<List<Guid>>("Times.SelectedItems");
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.CreateElement("Times");

            using (Database db = new Database())
            {
                foreach (Guid id in selected)
                {
                    // Single throws when no row or more than one row matches the ID, and that ends
                    // the export before anything is saved.
                    var time = db.Times.Single(tt => tt.ID.Equals(id));
                    XmlNode n = doc.CreateElement("Time");
                    AddAttribute(doc, n, "ID", time.ID.ToString());
                    AddAttribute(doc, n, "ProjectID", time.ProjectID.ToString());
                    AddAttribute(doc, n, "UserID", time.UserID.ToString());
                    // Begin, End and Status are written with their default ToString text.
                    AddAttribute(doc, n, "Start", time.Begin.ToString());
                    AddAttribute(doc, n, "End", time.End.ToString());
                    AddAttribute(doc, n, "Status", time.Status.ToString());
                    // The note goes into element text rather than an attribute. Setting InnerText
                    // escapes markup characters, so a note containing "<" still yields well-formed
                    // XML.
                    XmlNode node = doc.CreateElement("Description");
                    node.InnerText = time.Note;
                    n.AppendChild(node);
                    root.AppendChild(n);
                }
            }

            // The root is built while detached and is attached only once every Time element has
            // been added to it.
            doc.AppendChild(root);
            doc.Save(fileName);

            try
            {
                // Starting a file path opens it with the program the shell associates with .xml.
                // Any failure is ignored because the file is already saved.
                Process.Start(fileName);
            }
            catch { }
        }
        /// <summary>
        /// The attribute is created through the owning document so it can be appended to that
        /// document's node. Appending a name that already exists replaces the old attribute.
        /// </summary>
        private void AddAttribute(XmlDocument doc, XmlNode n, string name, string value)
        {
            XmlAttribute att = doc.CreateAttribute(name);
            att.InnerText = value;
            n.Attributes.Append(att);
        }

        public override void DeInstall()
        {
            using (Database db = new Database())
            {
                // These four names must match the ones in Install exactly, or the records are left
                // behind.
                Right.Delete(new Right() { Name = "Plugin.XMLExport.Times.Enabled" });
                Right.Delete(new Right() { Name = "Plugin.XMLExport.Tasks.Enabled" });
                Right.Delete(new Right() { Name = "Plugin.XMLExport.Customers.Enabled" });
                Right.Delete(new Right() { Name = "Plugin.XMLExport.Projects.Enabled" });
                db.SubmitChanges();
            }
        }

        public override void Install()
        {
            using (Database db = new Database())
            {
                Right.Insert(new Right() { Name = "Plugin.XMLExport.Times.Enabled" });
                Right.Insert(new Right() { Name = "Plugin.XMLExport.Tasks.Enabled" });
                Right.Insert(new Right() { Name = "Plugin.XMLExport.Customers.Enabled" });
                Right.Insert(new Right() { Name = "Plugin.XMLExport.Projects.Enabled" });
                db.SubmitChanges();
            }
        }

        public override void Enable()
        {
            base.Enable();

            // TIMES
            Engine.Instance.UI.AddObject("Times.Plugins", btnExportTimes);
        }

        public override void Disable()
        {
            base.Disable();

            Engine.Instance.UI.RemoveObject("Times.Plugins", btnExportTimes);
        }
    }
}
