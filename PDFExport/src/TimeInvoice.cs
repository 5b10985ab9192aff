/*
 * Builds a MigraDoc document for a single invoice: a footer, an optional company logo, a sender
 * and recipient address frame, a heading with invoice number and date, a table of time entries
 * with totals, and closing text. Render creates a new Document on each call, sets the doc field
 * that Styles reads, and then has the private render methods fill its one section in order.
 * Company data, tax rate, date format and table colors come from system settings; fixed wording
 * comes from the "PDFExport.TimeInvoice" translation container. The caller renders the returned
 * document to PDF.
 */
using System;
using System.Linq;
using System.Text;

using Library;
using Library.Definitions;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;

namespace PDF_Export
{
    public class TimeInvoice
    {
        private Invoice invoice;
        private Document doc;
        private TranslationContainer translation;
        private TextFrame addressFrame;
        private Table table;

        /// <summary>
        /// The PDF library reads images through the image source set here once.
        /// </summary>
        static TimeInvoice()
        {
            ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
        }

        public TimeInvoice(Invoice i)
        {
            invoice = i;
            translation = new TranslationContainer("PDFExport.TimeInvoice");
        }

        /// <summary>
        /// Styles must run before the content because the "Reference" and "Table" styles it creates
        /// are used by name later. The logo and address frame are placed by absolute position,
        /// while the text and table flow below them.
        /// </summary>
        public Document Render()
        {
            doc = new Document();
            Section section = doc.AddSection();
            this.Styles();

            this.RenderFooter(section);
            this.RenderLogo(section);
            this.RenderAddress(section);
            this.RenderTextBefore(section);
            this.RenderTable(section);
            this.RenderTextAfter(section);

            return doc;
        }

        private void RenderLogo(Section s)
        {
            // Logo is skipped when the plugin's logo setting is false.
            if (Engine.Instance.GetSystemSetting("Plugin.PDFExport.TimeInvoice.Logo.Enabled").GetValue<bool>() == false)
            {
                return;
            }

            // The stored company logo is written to a temp file named from "logo", and that path
            // is loaded through the image source set in the static constructor.
            string path = Engine.Instance.GetSystemSetting("General.Company.Logo").SaveImage(Paths.TempDirectory, "logo");

            Image logo = s.AddImage(ImageSource.FromFile(path));
            logo.Height = "5cm";
            logo.Width = "5cm";
            // LockAspectRatio keeps the image inside the 5 cm box without distortion.
            logo.LockAspectRatio = true;
            logo.RelativeVertical = RelativeVertical.Line;
            logo.RelativeHorizontal = RelativeHorizontal.Margin;
            logo.Top = ShapePosition.Top;
            logo.Left = ShapePosition.Right;
            // No wrapping, so the following content is not pushed aside by the logo.
            logo.WrapFormat.Style = WrapStyle.None;
        }

        private void RenderAddress(Section s)
        {
            // The frame sits 5 cm below the page top at the left margin and is 3 cm high, so it
            // ends 8 cm from the page top.
            this.addressFrame = s.AddTextFrame();
            this.addressFrame.Height = "3.0cm";
            this.addressFrame.Width = "7.0cm";
            this.addressFrame.Left = ShapePosition.Left;
            this.addressFrame.RelativeHorizontal = RelativeHorizontal.Margin;
            this.addressFrame.Top = "5.0cm";
            this.addressFrame.RelativeVertical = RelativeVertical.Page;

            // Builds a one-line sender line in 7 pt, e.g. name "A", address "B", zip "1000", city
            // "X" gives "A · B · 1000 X".
            StringBuilder sb = new StringBuilder();
            sb.Append(Engine.Instance.GetSystemSetting("General.Company.Name").GetValue<string>());
            sb.Append(" · ");
            sb.Append(Engine.Instance.GetSystemSetting("General.Company.Address").GetValue<string>());
            sb.Append(" · ");
            sb.Append(Engine.Instance.GetSystemSetting("General.Company.ZipCode").GetValue<string>());
            sb.Append(" ");
            sb.Append(Engine.Instance.GetSystemSetting("General.Company.City").GetValue<string>());
            Paragraph paragraph = this.addressFrame.AddParagraph(sb.ToString());
            paragraph.Format.Font.Name = "Times New Roman";
            paragraph.Format.Font.Size = 7;
            paragraph.Format.SpaceAfter = 3;

            // Recipient block: customer name, contact person, a blank line, street address, then
            // zip and city.
            paragraph = this.addressFrame.AddParagraph();
            paragraph.AddText(this.invoice.Project.Customer.Name);
            paragraph.AddLineBreak();
            paragraph.AddText(this.invoice.Project.Customer.ContactPerson);
            paragraph.AddLineBreak();
            paragraph.AddLineBreak();
            paragraph.AddText(this.invoice.Project.Customer.Address);
            paragraph.AddLineBreak();
            paragraph.AddText(this.invoice.Project.Customer.ZipCode + " " + this.invoice.Project.Customer.City);
        }

        private void RenderFooter(Section s)
        {
            // The text goes into the section's primary footer, which MigraDoc repeats on each
            // page.
            var paragraph = s.Footers.Primary.AddParagraph();
            paragraph.AddText(this.translation.GetString("Footer"));
            paragraph.Format.Font.Size = 6;
            paragraph.Format.Font.Color = Colors.Gray;
            paragraph.Format.Font.Underline = Underline.Single;
            paragraph.Format.Alignment = ParagraphAlignment.Center;
        }

        private void RenderTextBefore(Section s)
        {
            var paragraph = s.AddParagraph();
            // The 8 cm gap leaves room for the logo and address frame above, which are not part of
            // the text flow.
            paragraph.Format.SpaceBefore = "8cm";
            paragraph.Style = "Reference";
            // The "{Number}" placeholder in the translated heading is replaced with the invoice
            // number.
            paragraph.AddFormattedText(this.translation.GetString("Header").Replace("{Number}", this.invoice.Number), TextFormat.Bold);
            // The tab jumps to the 16 cm right-aligned stop of the "Reference" style, so city and
            // date end at the right edge.
            paragraph.AddTab();
            paragraph.AddText(Engine.Instance.GetSystemSetting("General.Company.City").GetValue<string>() + ", ");
            // A date field is filled in with the date at rendering time, using the configured
            // format.
            paragraph.AddDateField(Engine.Instance.GetSystemSetting("General.Format.Date").GetValue<string>());

            paragraph = s.AddParagraph();
            paragraph.Format.SpaceBefore = "0.5cm";
            paragraph.Format.SpaceAfter = "1cm";
            paragraph.AddText(this.translation.GetString("TextBefore"));
        }

        private void RenderTextAfter(Section s)
        {
            var paragraph = s.AddParagraph();
            paragraph.Format.SpaceBefore = "0.5cm";
            paragraph.Format.SpaceAfter = "1cm";
            paragraph.AddText(this.translation.GetString("TextAfter"));
        }

        private void RenderTable(Section s)
        {
            this.table = s.AddTable();
            this.table.Style = "Table";
            // Border color comes from the setting written by the plugin's Install and is converted
            // to a MigraDoc color.
            this.table.Borders.Color = ConvertColor(Engine.Instance.GetSystemSetting("Plugin.PDFExport.TimeInvoice.Table.BorderColor").GetValue<System.Drawing.Color>());
            this.table.Borders.Width = 0.25;
            this.table.Borders.Left.Width = 0.5;
            this.table.Borders.Right.Width = 0.5;
            this.table.Rows.LeftIndent = 0;

            // Five columns: 1 + 4 + 5 + 4 + 2 = 16 cm, the same width as the 16 cm tab stops.
            Column column = this.table.AddColumn("1cm");
            column.Format.Alignment = ParagraphAlignment.Center;
            column = this.table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;
            column = this.table.AddColumn("5cm");
            column.Format.Alignment = ParagraphAlignment.Left;
            column = this.table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;
            column = this.table.AddColumn("2cm");
            column.Format.Alignment = ParagraphAlignment.Right;
           
            Paragraph paragraph;
            // The header takes two rows, marked as heading rows so MigraDoc repeats them when the
            // table spans pages. "#" and "Price" merge down over both rows, and "Note" merges
            // right over columns 1 to 3.
            Row row = this.table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = ConvertColor(Engine.Instance.GetSystemSetting("Plugin.PDFExport.TimeInvoice.TableHeader.BackgroundColor").GetValue<System.Drawing.Color>());
            row.Cells[0].AddParagraph("#");
            row.Cells[0].Format.Font.Bold = false;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].MergeDown = 1;
            row.Cells[1].AddParagraph(this.translation.GetString("Note"));
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].MergeRight = 2;
            row.Cells[4].AddParagraph(this.translation.GetString("Price"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].MergeDown = 1;

            // The second header row fills only columns 1 to 3 (length, project, user), under the
            // merged "Note" cell.
            row = this.table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = ConvertColor(Engine.Instance.GetSystemSetting("Plugin.PDFExport.TimeInvoice.TableHeader.BackgroundColor").GetValue<System.Drawing.Color>());
            row.Cells[1].AddParagraph(this.translation.GetString("Length"));
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].AddParagraph(this.translation.GetString("Project"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].AddParagraph(this.translation.GetString("User"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            
            // Draws a 0.75 box around the header block of 5 columns by 2 rows starting at row 0.
            this.table.SetEdge(0, 0, 5, 2, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            decimal sum = 0;
            int i = 1;
            Row row1;
            Row row2;

            // Each time entry uses two rows laid out like the header. The first row holds the
            // running number, the italic note and the price; the second holds the length, project
            // and user.
            foreach (InvoiceTime it in invoice.InvoiceTimes)
            {
                // The sum collects net payments; tax is added after the loop.
                sum += it.Time.GetPayment();

                row1 = this.table.AddRow();
                row2 = this.table.AddRow();

                row1.TopPadding = 1.5;
                row1.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                row1.Cells[0].MergeDown = 1;
                row1.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row1.Cells[1].MergeRight = 2;
                row1.Cells[4].MergeDown = 1;

                row1.Cells[0].AddParagraph(i.ToString());
                paragraph = row1.Cells[1].AddParagraph();
                paragraph.AddFormattedText(it.Time.Note, TextFormat.Italic);

                TimeSpan duration = it.Time.End - it.Time.Begin;
                // Minutes are rounded to a whole number, e.g. 1 h 30 min 20 s is 90.33 minutes and
                // shows as "90 Minutes". The suffix is fixed English text, not translated.
                row2.Cells[1].AddParagraph(duration.TotalMinutes.ToString("0") + " Minutes");
                row2.Cells[2].AddParagraph(it.Time.Project.Name);
                row2.Cells[3].AddParagraph(it.Time.User.Name + " " + it.Time.User.Surname);
                // The "{Culture.CurrencySymbol}" placeholder is appended after the amount and
                // passed to StringFormator.Format.
                row1.Cells[4].AddParagraph(StringFormator.Format(it.Time.GetPayment().ToString("0.00") + " {Culture.CurrencySymbol}") );
                row1.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;

                i++;

                // Rows.Count - 2 is the first of the two rows just added, so the box encloses
                // exactly this entry.
                this.table.SetEdge(0, this.table.Rows.Count - 2, 5, 2, Edge.Box, BorderStyle.Single, 0.75);
            }

            // An empty row without borders separates the entries from the totals.
            row1 = this.table.AddRow();
            row1.Borders.Visible = false;

            // The tax setting is an integer percentage; 0 leaves out the net and tax rows.
            bool taxes = Engine.Instance.GetSystemSetting("General.Company.Tax").GetValue<int>() != 0;
            if (taxes)
            {
                // price without taxes
                row1 = this.table.AddRow();
                row1.Cells[0].Borders.Visible = false;
                row1.Cells[0].AddParagraph(StringFormator.Format(this.translation.GetString("Total"))); 
                row1.Cells[0].Format.Font.Bold = false;
                row1.Cells[0].Format.Alignment = ParagraphAlignment.Right;
                row1.Cells[0].MergeRight = 3;
                row1.Cells[4].AddParagraph( StringFormator.Format(sum.ToString("0.00") + " {Culture.CurrencySymbol}") );

                // taxes
                row1 = this.table.AddRow();
                row1.Cells[0].Borders.Visible = false;
                row1.Cells[0].AddParagraph(StringFormator.Format(this.translation.GetString("Tax"))); 
                row1.Cells[0].Format.Font.Bold = false;
                row1.Cells[0].Format.Alignment = ParagraphAlignment.Right;
                row1.Cells[0].MergeRight = 3;
                // Tax is the net sum times rate / 100, e.g. 200.00 at 19 gives 38.00.
                row1.Cells[4].AddParagraph(StringFormator.Format((sum * (Engine.Instance.GetSystemSetting("General.Company.Tax").GetValue<int>() / 100m)).ToString("0.00") + " {Culture.CurrencySymbol}"));

                // The sum becomes the gross amount, e.g. 200.00 + 38.00 = 238.00, which the total
                // row shows.
                sum = sum + (sum * Engine.Instance.GetSystemSetting("General.Company.Tax").GetValue<int>() / 100m);
            }            

            // total
            row1 = this.table.AddRow();
            row1.Cells[0].Borders.Visible = false;
            row1.Cells[0].AddParagraph(this.translation.GetString("PriceTotal"));
            row1.Cells[0].Format.Font.Bold = true;
            row1.Cells[0].Format.Alignment = ParagraphAlignment.Right;
            row1.Cells[0].MergeRight = 3;
            row1.Cells[4].AddParagraph(StringFormator.Format(sum.ToString("0.00") + " {Culture.CurrencySymbol}") );

            // The price column of the total rows is boxed: the last three rows with tax (net, tax,
            // total) and only the total row without.
            if (taxes)
            {
                this.table.SetEdge(4, this.table.Rows.Count - 3, 1, 3, Edge.Box, BorderStyle.Single, 0.75);
            }
            else
            {
                this.table.SetEdge(4, this.table.Rows.Count - 1, 1, 1, Edge.Box, BorderStyle.Single, 0.75);
            }
        }

        /// <summary>
        /// Changes the built-in Normal, Header and Footer styles and adds "Table" and "Reference"
        /// based on Normal. It needs doc to be set and must run before any paragraph or table uses
        /// these names.
        /// </summary>
        private void Styles()
        {
            var style = this.doc.Styles["Normal"];
            style.Font.Name = "Verdana";

            style = this.doc.Styles["Header"];
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

            style = this.doc.Styles["Footer"];
            style.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);

            style = this.doc.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Verdana";
            style.Font.Size = 8;

            style = this.doc.Styles.AddStyle("Reference", "Normal");
            style.ParagraphFormat.SpaceBefore = "5mm";
            style.ParagraphFormat.SpaceAfter = "3mm";
            style.ParagraphFormat.TabStops.AddTabStop("16cm", TabAlignment.Right);
        }

        /// <summary>
        /// Only red, green and blue are copied and alpha is dropped, e.g. Gray (128, 128, 128)
        /// keeps the same three values.
        /// </summary>
        Color ConvertColor(System.Drawing.Color c)
        {
            return new Color(c.R, c.G, c.B);
        }
    }
}
