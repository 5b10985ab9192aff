/*
 * Books a customer, its time-paid project, time entries for the Admin user and an invoice over
 * them, numbered and calculated, in a single SubmitChanges. Counts returns the row counts of
 * eleven tables so tests can compare whole databases before and after an operation.
 */
using System;
using System.Linq;
using Library;
using Library.Definitions;

namespace Tests
{
    /// <summary>Books data the way the main application does.</summary>
    static class Data
    {
        /// <summary>
        /// minutesAndWages is read in pairs, minutes then hourly wage, and an odd count fails on
        /// the missing wage. Invoice("X", 90, 60m) gives one 90-minute entry at 60 an hour.
        /// </summary>
        public static Invoice Invoice(string customerName, params object[] minutesAndWages)
        {
            using (Database db = new Database())
            {
                User admin = db.Users.Single(u => u.Username == "Admin");
                Customer customer = new Customer { Name = customerName, Address = "Main Street 1", ZipCode = "12345", City = "Springfield" };
                customer.GenerateNumber();
                Project project = new Project { Name = customerName + " project", Customer = customer, Payment = ProjectPayment.Time };
                project.GenerateNumber();
                Invoice invoice = new Invoice { Project = project };
                db.Customers.InsertOnSubmit(customer);
                db.Projects.InsertOnSubmit(project);
                for (int i = 0; i < minutesAndWages.Length; i += 2)
                {
                    Time time = new Time { Project = project, User = admin, Note = "Work " + i / 2, WageHour = Convert.ToDecimal(minutesAndWages[i + 1]) };
                    // Begin is set back from the End the new Time already holds, so each entry
                    // lasts exactly the given minutes.
                    time.Begin = time.End.AddMinutes(-Convert.ToInt32(minutesAndWages[i]));
                    InvoiceTime invoiceTime = new InvoiceTime { Invoice = invoice, Time = time };
                    invoice.InvoiceTimes.Add(invoiceTime);
                    db.Times.InsertOnSubmit(time);
                    db.InvoiceTimes.InsertOnSubmit(invoiceTime);
                }
                // Numbering and calculation come after every time is attached, so Calculate sees
                // all entries before the rows are submitted together.
                invoice.GenerateNumber();
                invoice.Calculate();
                db.Invoices.InsertOnSubmit(invoice);
                db.SubmitChanges();
                return invoice;
            }
        }

        public static int[] Counts()
        {
            using (Database db = new Database())
            {
                // The order is fixed because callers compare whole arrays; the eleven tables match
                // the eleven backup files DoBackup is expected to write.
                return new[] { db.Customers.Count(), db.Invoices.Count(), db.InvoiceTimes.Count(), db.Projects.Count(), db.Rights.Count(), db.Tasks.Count(),
                    db.Times.Count(), db.Users.Count(), db.UserProjects.Count(), db.UserRights.Count(), db.SystemSettings.Count() };
            }
        }
    }
}
