/*
 * Adds a print menu item to the accounting screen that turns the first selected invoice into a PDF
 * and opens it. A click loads that invoice, has TimeInvoice build a MigraDoc document, renders it
 * to a file in the temp directory and starts it with the default handler. Install writes four
 * plugin settings and DeInstall deletes the same four keys; RenderLogo and RenderTable in
 * TimeInvoice read the logo flag and both colors. Enable and Disable add and remove the one menu
 * item object created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Library;
using Library.Definitions;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;

namespace PDF_Export
{
    public class PDFExport : Library.Plugins.Plugin
    {
        /// <summary>
        /// Created once and reused, so Disable removes the same object that Enable added.
        /// </summary>
        private ToolStripMenuItem btnPrintInvoice;
        private TranslationContainer translation;

        public PDFExport()
        {
            this.Name = "PDF Export";
            this.Author = "MiviNor";
            this.Version = "1.0";
            this.Key = "PDFExport";

            this.translation = new Library.TranslationContainer("PDFExport.Control");

            this.btnPrintInvoice = new ToolStripMenuItem("btnInvoice");
            this.btnPrintInvoice.Click += new EventHandler(this.btnPrintInvoice_Click);
            // The binding is registered before RegisterSession and Translate, so the item's Text
            // is covered when translation runs.
            this.translation.AddBinding(btnPrintInvoice, "Text");

            translation.RegisterSession();
            translation.Translate();
        }

        private void btnPrintInvoice_Click(object sender, EventArgs e)
        {
            // Only the first selected ID is exported; an empty selection does nothing.
            var invoicesIDs = Engine.Instance.UI.GetResponse<List<Guid>>("Accounting.SelectedItems");
            if (invoicesIDs.Count == 0)
            {
                return;
            }

            using (Database db = new Database())
            {
                // Single throws if no invoice, or more than one, has this ID.
                var invoice = (from i in db.Invoices where i.ID == invoicesIDs[0] select i).Single();
                TimeInvoice ti = new TimeInvoice(invoice);
                PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
                renderer.Document = ti.Render();
                renderer.RenderDocument();
                // The name depends only on the invoice number, so exporting the same invoice again
                // targets the same path.
                string path = Paths.TempDirectory + "/TimeInvoice " + invoice.Number + ".pdf";
                renderer.Save(path);

                try
                {
                    // Any failure to start a viewer is swallowed; the saved PDF stays in the temp
                    // directory.
                    Process.Start(path);
                }
                catch
                {
                }
            }
        }

        public override void Install()
        {
            base.Install();

            using (Library.Database db = new Library.Database())
            {
                // Defaults: feature and logo enabled, gray table borders and a light gray header
                // background.
                SystemSetting s1 = new SystemSetting();
                s1.Key = "Plugin.PDFExport.TimeInvoice.Enabled";
                SystemSetting.Insert(s1.SetValue(true));

                SystemSetting s2 = new SystemSetting();
                s2.Key = "Plugin.PDFExport.TimeInvoice.Logo.Enabled";
                SystemSetting.Insert(s2.SetValue(true));

                SystemSetting s3 = new SystemSetting();
                s3.Key = "Plugin.PDFExport.TimeInvoice.Table.BorderColor";
                SystemSetting.Insert(s3.SetValue(System.Drawing.Color.Gray));

                SystemSetting s4 = new SystemSetting();
                s4.Key = "Plugin.PDFExport.TimeInvoice.TableHeader.BackgroundColor";
                SystemSetting.Insert(s4.SetValue(System.Drawing.Color.LightGray));

                db.SubmitChanges();
            }
        }

        public override void DeInstall()
        {
            base.DeInstall();

            using (Library.Database db = new Library.Database())
            {
                // Each setting is identified only by its key, which must match the key written in
                // Install.
                SystemSetting s1 = new SystemSetting();
                s1.Key = "Plugin.PDFExport.TimeInvoice.Enabled";
                SystemSetting.Delete(s1);

                SystemSetting s2 = new SystemSetting();
                s2.Key = "Plugin.PDFExport.TimeInvoice.Logo.Enabled";
                SystemSetting.Delete(s2);

                SystemSetting s3 = new SystemSetting();
                s3.Key = "Plugin.PDFExport.TimeInvoice.Table.BorderColor";
                SystemSetting.Delete(s3);

                SystemSetting s4 = new SystemSetting();
                s4.Key = "Plugin.PDFExport.TimeInvoice.TableHeader.BackgroundColor";
                SystemSetting.Delete(s4);

                db.SubmitChanges();
            }
        }

        public override void Enable()
        {
            base.Enable();

            // The item is attached under the "Accounting.Print" slot; Disable must use the same
            // slot name.
            Engine.Instance.UI.AddObject("Accounting.Print", this.btnPrintInvoice);
        }

        public override void Disable()
        {
            base.Disable();

            Engine.Instance.UI.RemoveObject("Accounting.Print", this.btnPrintInvoice);
        }
    }
}
