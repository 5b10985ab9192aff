/*
 * Tests the plugin layer against a fresh test database per test: plugin loading creates rights and
 * settings and adds menu entries, the PDF print entry renders an invoice table and writes a file,
 * the XML export writes the selected times, and the basic plugin adds an admin entry only when a
 * tool file exists. Each test clicks ToolStripItems found by UI key and answers the engine's
 * ResponseEvent queries with a selection. It removes that handler in a finally block so no later
 * test gets a stale answer. Env.WriteSettings runs in the constructor, before every test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Library;
using Library.Definitions;
using Library.Plugins;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using PDF_Export;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        public PluginTests()
        {
            Env.WriteSettings();
        }

        /// <summary>
        /// Takes the last plugin with this key, so after a repeated InitializePlugins the checks
        /// read the newest entry; it throws if no plugin has the key.
        /// </summary>
        private static Plugin Last(string key)
        {
            return Engine.Instance.PluginManager.Plugins.Last(p => p.Key == key);
        }

        /// <summary>
        /// Sums matching rights by name and settings by key, so an expected 4 + 1 counts both
        /// tables together; a new Database per call sees only submitted rows.
        /// </summary>
        private static int Count(string prefix)
        {
            using (Database db = new Database())
                return db.Rights.Count(r => r.Name.StartsWith(prefix)) + db.SystemSettings.Count(s => s.Key.StartsWith(prefix));
        }

        [Fact]
        public void FirstLoadInstallsAndEnablesLaterLoadsFollowTheStoredFlag()
        {
            Env.NewDatabase("Plugins");
            Engine.Instance.InitializePlugins();
            Assert.Equal(4 + 1, Count("Plugin.XMLExport."));
            Assert.Equal(4 + 1, Count("Plugin.PDFExport."));
            Assert.True(Last("XMLExport").Enabled && Last("PDFExport").Enabled && Last("Basic Plugins").Enabled);
            Assert.Contains("Liste Exportieren", Engine.Instance.UI.GetObjects<ToolStripItem>("Times.Plugins").Select(i => i.Text));
            Assert.Contains("Print Invoice (PDF)", Engine.Instance.UI.GetObjects<ToolStripItem>("Accounting.Print").Select(i => i.Text));

            using (Database db = new Database())
            {
                // Deletes one right and stores Enabled as false, so the second load shows whether
                // a later load recreates missing rights and honours the stored flag.
                Right.Delete(new Right { Name = "Plugin.XMLExport.Times.Enabled" }, db);
                SystemSetting.Get("Plugin.XMLExport.Enabled", db).SetValue(false);
                db.SubmitChanges();
            }
            // Reloads the settings cache after the direct database change, before plugins are
            // initialised again.
            Engine.Instance.CacheSystemSettings();
            Engine.Instance.InitializePlugins();
            Assert.False(Last("XMLExport").Enabled);
            Assert.True(Last("PDFExport").Enabled);
            // One fewer than after the first load: the deleted right is not recreated on a later
            // load.
            Assert.Equal(3 + 1, Count("Plugin.XMLExport."));
        }

        /// <summary>
        /// Flattens MigraDoc content to plain text recursively: Text yields its content,
        /// FormattedText and Paragraph concatenate their children, and every other element yields
        /// an empty string.
        /// </summary>
        private static string Text(DocumentObject element)
        {
            if (element is Text) return ((Text)element).Content;
            if (element is FormattedText) return string.Concat(((FormattedText)element).Elements.Cast<DocumentObject>().Select(Text));
            if (element is Paragraph) return string.Concat(((Paragraph)element).Elements.Cast<DocumentObject>().Select(Text));
            return "";
        }

        private static string Cell(Table table, int row, int column)
        {
            return string.Concat(table.Rows[row].Cells[column].Elements.Cast<DocumentObject>().Select(Text));
        }

        [Fact]
        public void PrintButtonRendersTheInvoiceWithRowsAndTotalsAsPdf()
        {
            Env.NewDatabase("Print");
            Engine.Instance.InitializePlugins();
            using (Database db = new Database())
            {
                // Stores a 20x20 bitmap as PNG for the company logo setting, then refreshes the
                // cache so rendering reads it.
                Engine.Instance.GetSystemSetting("General.Company.Logo", db).SetValue(new Bitmap(20, 20), ImageFormat.Png);
                db.SubmitChanges();
            }
            Engine.Instance.CacheSystemSettings();
            Guid id = Data.Invoice("Print Ltd", 90, 60, 30, 100).ID;

            using (Database db = new Database())
            {
                Invoice invoice = db.Invoices.Single(i => i.ID == id);
                // Single throws unless the first section holds exactly one table.
                Table table = new TimeInvoice(invoice).Render().Sections[0].Elements.OfType<Table>().Single();
                Assert.Equal(10, table.Rows.Count);
                Assert.Equal("Work 0", Cell(table, 2, 1));
                Assert.Equal("90 Minutes", Cell(table, 3, 1));
                Assert.Equal("90.00 €", Cell(table, 2, 4));
                Assert.Equal("50.00 €", Cell(table, 4, 4));
                Assert.Equal("Tax 19%", Cell(table, 8, 0));
                // Tax is 19% of the net total: 140.00 × 0.19 = 26.60, and 140.00 + 26.60 = 166.60.
                Assert.Equal(new[] { "140.00 €", "26.60 €", "166.60 €" }, new[] { Cell(table, 7, 4), Cell(table, 8, 4), Cell(table, 9, 4) });

                // The file is deleted first, so the final read proves that this click wrote it.
                string pdf = Path.Combine(Paths.TempDirectory, "TimeInvoice " + invoice.Number + ".pdf");
                File.Delete(pdf);
                // Answers only the accounting selection query with this invoice's ID and returns
                // null for every other key.
                UI.ResponseEventHandler answer = key => key == "accounting.selecteditems" ? new List<Guid> { id } : null;
                Engine.Instance.UI.ResponseEvent += answer;
                try
                {
                    // Clicks the last item under Accounting.Print, the print entry this test
                    // expects the plugin to have added.
                    Engine.Instance.UI.GetObjects<ToolStripItem>("Accounting.Print").Last().PerformClick();
                }
                finally
                {
                    Engine.Instance.UI.ResponseEvent -= answer;
                }
                // A PDF file begins with the %PDF header.
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            }
        }

        [Fact]
        public void XmlExportWritesOneTimeElementPerSelectedTime()
        {
            Env.NewDatabase("Export");
            Engine.Instance.InitializePlugins();
            Data.Invoice("Export Ltd", 90, 60, 30, 100, 10, 10);
            List<Guid> selected;
            using (Database db = new Database())
                selected = db.Times.ToList().Where(t => t.Note != "Work 1").Select(t => t.ID).ToList();

            string folder = Path.Combine(Env.Dir, "Export");
            // Starts from an empty folder, so the Single file match below can only find this run's
            // export.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            // The working directory is switched to the folder and restored in finally; the test
            // relies on the save dialog, kept at its proposed name, writing there.
            string cwd = Environment.CurrentDirectory;
            UI.ResponseEventHandler answer = key => key == "times.selecteditems" ? selected : null;
            Engine.Instance.UI.ResponseEvent += answer;
            try
            {
                Environment.CurrentDirectory = folder;
                // Env.Dialogs performs the click and hands any other dialog that appears to
                // SaveHere.
                Env.Dialogs(() => Engine.Instance.UI.GetObjects<ToolStripItem>("Times.Plugins").Last().PerformClick(), other: SaveHere);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Engine.Instance.UI.ResponseEvent -= answer;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(Directory.GetFiles(folder, "Time Export *.xml").Single());
            XmlNodeList times = doc.SelectNodes("/Times/Time");
            Assert.Equal(2, times.Count);
            // Every exported Time carries the ID of a selected time, in selection order.
            Assert.Equal(selected.Select(g => g.ToString()), times.Cast<XmlNode>().Select(n => n.Attributes["ID"].Value));
            Assert.Equal("Work 0", times[0].SelectSingleNode("Description").InnerText);
            Assert.Equal("Open", times[1].Attributes["Status"].Value);
        }

        /// <summary>Presses Save in the file dialog, keeping the proposed name.</summary>
        private static void SaveHere(Form dialog)
        {
            // Removes the mnemonic ampersand before matching the caption; First throws if the
            // dialog has no Save button.
            Button save = All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save");
            save.PerformClick();
        }

        /// <summary>
        /// Yields every descendant depth first, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c)) yield return child;
            }
        }

        [Fact]
        public void BasicPluginsAddsItsMenuEntryOnlyWhenTheToolExists()
        {
            Env.Start();
            string tool = Path.Combine(Paths.ApplicationDirectory, "AutomaticLogin.exe");
            // Starts with the tool absent; File.Delete does not fail when it is already missing.
            File.Delete(tool);
            // GetObjects may return null for the key, which counts as zero entries.
            Func<int> entries = () => (Engine.Instance.UI.GetObjects<ToolStripItem>("Main.Admin") ?? new List<ToolStripItem>()).Count(i => i.Text == "AutomaticLogin Creator");
            int before = entries();
            new BasicPlugins.BasicPlugins.BasicPlugins().Enable();
            Assert.Equal(before, entries());

            // An empty file is enough here, since only the file's presence is checked.
            File.WriteAllText(tool, "");
            try
            {
                Plugin plugin = new BasicPlugins.BasicPlugins.BasicPlugins();
                plugin.Enable();
                Assert.Equal(before + 1, entries());
                // Disable must remove the entry that Enable added.
                plugin.Disable();
                Assert.Equal(before, entries());
            }
            finally
            {
                File.Delete(tool);
            }
        }
    }
}
