/*
 * Runs the library's start-up sequence, then logs in the Admin account by comparing its stored
 * SHA-1 hash with the hash of "Admin". It then builds a customer, a project, a time entry and an
 * invoice in one data context and commits them with a single SubmitChanges. Settings are
 * initialized before the first Database is built from them, and the system settings are cached
 * before translations load. The program exits with 1 when arguments are too few or the login
 * fails, and with 0 otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Library;
using Library.Definitions;
using Library.Helper;

namespace LibraryExample
{
    /// <summary>
    /// Does what the main application does with the library: starts the engine, logs in the
    /// Admin account, books a time for a new customer and bills it.
    /// Usage: LibraryExample.exe CUSTOMER MINUTES HOURLYWAGE [LOGO.png]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: LibraryExample.exe CUSTOMER MINUTES HOURLYWAGE [LOGO.png]");
                return 1;
            }

            new Engine();
            Engine.Instance.InitializeSettings();
            new Database(Engine.Instance.Settings).Dispose();
            Engine.Instance.CacheSystemSettings();
            Engine.Instance.InitializeTranslations();

            using (Database db = new Database())
            {
                // Single throws InvalidOperationException when there is no user named Admin or
                // more than one.
                User admin = db.Users.Single(u => u.Username == "Admin");
                if (admin.Password != HashHelper.GetSHA1Hash("Admin"))
                {
                    Console.WriteLine("Login failed");
                    return 1;
                }
                // HasRight below is asked only after the current user is set.
                User.Current = admin;
            }
            Console.WriteLine("HasRight System.Time.Add: " + User.HasRight("System.Time.Add"));
            Console.WriteLine("HasRight System.Accounting.*: " + User.HasRight("System.Accounting.*"));

            using (Database db = new Database())
            {
                Customer customer = new Customer { Name = args[0] };
                customer.GenerateNumber();
                Project project = new Project { Name = args[0] + " project", Customer = customer, Payment = ProjectPayment.Time };
                project.GenerateNumber();

                // The user is loaded again in this context instead of reusing admin from the
                // disposed one, because LINQ to SQL refuses to link entities from a different
                // DataContext.
                Time time = new Time { Project = project, User = db.Users.Single(u => u.ID == User.CurrentUserID), Note = "Work for " + args[0] };
                // Begin is derived from End: with MINUTES 90, Begin is End minus 90 minutes, and a
                // negative MINUTES puts Begin after End; int.Parse throws FormatException on input
                // that is not a number.
                time.Begin = time.End.AddMinutes(-int.Parse(args[1]));
                // decimal.Parse uses the current culture, so the decimal separator must match it,
                // as in "12.5" or "12,5".
                time.WageHour = decimal.Parse(args[2]);

                Invoice invoice = new Invoice { Project = project };
                InvoiceTime invoiceTime = new InvoiceTime { Invoice = invoice, Time = time };
                invoice.InvoiceTimes.Add(invoiceTime);
                // The InvoiceTime is added before the invoice is numbered and calculated, so the
                // time is included when Calculate runs.
                invoice.GenerateNumber();
                invoice.Calculate();

                db.Customers.InsertOnSubmit(customer);
                db.Projects.InsertOnSubmit(project);
                db.Times.InsertOnSubmit(time);
                db.Invoices.InsertOnSubmit(invoice);
                db.InvoiceTimes.InsertOnSubmit(invoiceTime);

                // The logo is an optional fourth argument; it is stored through a setting read in
                // the same context, so it is saved with the same SubmitChanges.
                if (args.Length > 3)
                    Engine.Instance.GetSystemSetting("General.Company.Logo", db).SetValue(Image.FromFile(args[3]), ImageFormat.Png);

                db.SubmitChanges();

                // The numbers and the amount are printed after SubmitChanges has saved everything.
                Console.WriteLine("Customer number: " + customer.Number);
                Console.WriteLine("Project number: " + project.Number);
                Console.WriteLine("Invoice number: " + invoice.Number);
                Console.WriteLine("Amount: " + invoice.Amount);
            }

            // The current user is cleared before the engine closes.
            User.Current = null;
            Engine.Instance.Close();
            return 0;
        }
    }
}
