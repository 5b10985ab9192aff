/*
 * Exposes the application's tables as a LINQ to SQL data context, seeds the rights and system
 * settings tables, and queues deletes that also remove dependent rows. Every constructor except
 * Database(false) stores the new instance in a static field read through Session, so the newest
 * context replaces the previous one for all callers. The string and EngineSettings constructors
 * also remember the connection string, and the parameterless and bool constructors reuse it. One
 * of those two must therefore run first, or the base constructor receives null. Delete only queues
 * removals, so nothing reaches the database until the caller runs SubmitChanges, while both
 * seeding methods submit their own inserts.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Runtime;
using System.Data.SqlClient;
using Library.Definitions;
namespace Library
{
    public class Database : DataContext
    {
        /// <summary>
        /// Shared by every instance and thread, and overwritten by each constructor that sets it,
        /// so the last one built wins. It stays null until a constructor runs.
        /// </summary>
        private static Database session;
        /// <summary>
        /// Set only by the string and EngineSettings constructors. The IDbConnection constructor
        /// leaves it untouched, so later parameterless constructors keep using the earlier string.
        /// </summary>
        private static string ConnectionString { get; set; }
        /// <summary>
        /// One AttributeMappingSource is shared by every instance, so the mapping read from the
        /// entity classes' attributes is reused rather than rebuilt for each context.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        /// <summary>
        /// Becomes Session but does not record a connection string, so Database() afterwards still
        /// connects with whatever string was stored before.
        /// </summary>
        public Database(IDbConnection connection)
            : base(connection, mappingSource)
        {
            Database.session = this;
        }

        /// <summary>
        /// Records the string, so later Database() and Database(bool) calls open contexts on the
        /// same database.
        /// </summary>
        public Database(string connection)
            : base(connection, mappingSource)
        {
            Database.session = this;
            Database.ConnectionString = connection;
        }

        /// <summary>
        /// Reuses the last stored string. If neither the string nor the EngineSettings constructor
        /// has run yet, the base receives null.
        /// </summary>
        public Database()
            : base(Database.ConnectionString, mappingSource)
        {
            Database.session = this;
        }

        /// <summary>
        /// Same effect as the string constructor, with the string taken from the settings object.
        /// </summary>
        public Database(EngineSettings set)
            : base(set.ConnectionString, mappingSource)
        {
            Database.ConnectionString = set.ConnectionString;
            Database.session = this;
        }

        /// <summary>
        /// Database(false) gives an extra context on the stored string that leaves Session pointing
        /// at the earlier instance. Database(true) behaves like Database().
        /// </summary>
        public Database(bool setSession)
            : base(Database.ConnectionString, mappingSource)
        {
            if (setSession) Database.session = this;
        }

        /// <summary>
        /// Returns whichever instance most recently assigned the static field. That instance is not
        /// necessarily the one the caller built.
        /// </summary>
        public static Database Session
        {
            get { return session; }
        }

        public delegate void UpdateHandler();

        public event UpdateHandler OnUpdateDatabase;

        /// <summary>
        /// Raises OnUpdateDatabase for every subscriber. With no subscriber it does nothing.
        /// </summary>
        public void UpdateDatabase()
        {
            if (OnUpdateDatabase != null) OnUpdateDatabase();
        }

        public void Initialize()
        { }

        /// <summary>
        /// Each table property calls GetTable on every access. A query built on it is translated to
        /// SQL and runs only when enumerated or counted.
        /// </summary>
        public Table<User> Users
        {
            get
            {
                return this.GetTable<User>();
            }
        }

        public Table<UserProject> UserProjects
        {
            get
            {
                return this.GetTable<UserProject>();
            }
        }

        public Table<UserSetting> UserSettings
        {
            get
            {
                return this.GetTable<UserSetting>();
            }
        }

        public Table<UserRight> UserRights
        {
            get
            {
                return this.GetTable<UserRight>();
            }
        }

        public Table<Right> Rights
        {
            get
            {
                return this.GetTable<Right>();
            }
        }

        public Table<Project> Projects
        {
            get
            {
                return this.GetTable<Project>();
            }
        }

        public Table<Customer> Customers
        {
            get
            {
                return this.GetTable<Customer>();
            }
        }

        public Table<SystemSetting> SystemSettings
        {
            get
            {
                return this.GetTable<SystemSetting>();
            }
        }

        public Table<Time> Times
        {
            get
            {
                return this.GetTable<Time>();
            }
        }

        public Table<Task> Tasks
        {
            get
            {
                return this.GetTable<Task>();
            }
        }

        public Table<Invoice> Invoices
        {
            get
            {
                return this.GetTable<Invoice>();
            }
        }

        public Table<InvoiceTime> InvoiceTimes
        {
            get
            {
                return this.GetTable<InvoiceTime>();
            }
        }

        /// <summary>
        /// Queues one Right per dotted name and submits them together at the end. The names form a
        /// hierarchy in which each shorter prefix is a broader right, for example
        /// System.Time.Add.OtherUser under System.Time.Add under System.Time.
        /// </summary>
        public void CreateRights()
        {
            Right t = null;
            #region System
            t = new Right() { Name = "System.Administrator" };
            Right.Insert(t, this);
            //Right = System.Administration
            // ▼User
            t = new Right() { Name = "System.Administration.User" };
            Right.Insert(t, this);
            // ▲ Add
            t = new Right() { Name = "System.Administration.User.Add" };
            Right.Insert(t, this);
            // ▲ Edit
            t = new Right() { Name = "System.Administration.User.Edit" };
            Right.Insert(t, this);
            // ▲ Delete
            t = new Right() { Name = "System.Administration.User.Delete" };
            Right.Insert(t, this);
            // ▼Edit
            // ▲ Edit Passwort
            t = new Right() { Name = "System.Administration.User.Edit.Password" };
            Right.Insert(t, this);
            // ▲ Edit Right
            t = new Right() { Name = "System.Administration.User.Edit.Right" };
            Right.Insert(t, this);
            // ▲User


            //Right = System.Administration
            // ▼Project
            t = new Right() { Name = "System.Administration.Project" };
            Right.Insert(t, this);
            // ▲ Add
            t = new Right() { Name = "System.Administration.Project.Add" };
            Right.Insert(t, this);
            // ▲ Edit
            t = new Right() { Name = "System.Administration.Project.Edit" };
            Right.Insert(t, this);
            // ▲ Delete
            t = new Right() { Name = "System.Administration.Project.Delete" };
            Right.Insert(t, this);
            // ▼ Edit
            // ▲ Edit User
            t = new Right() { Name = "System.Administration.Project.Edit.User" };
            Right.Insert(t, this);
            // ▲ Edit Details
            t = new Right() { Name = "System.Administration.Project.Edit.Details" };
            Right.Insert(t, this);
            // ▲ Edit Payment
            t = new Right() { Name = "System.Administration.Project.Edit.Payment" };
            Right.Insert(t, this);
            // ▲Project


            //Right = System.Administration
            // ▼Customer
            t = new Right() { Name = "System.Administration.Customer" };
            Right.Insert(t, this);
            // ▲ Add
            t = new Right() { Name = "System.Administration.Customer.Add" };
            Right.Insert(t, this);
            // ▲ Edit
            t = new Right() { Name = "System.Administration.Customer.Edit" };
            Right.Insert(t, this);
            // ▲ Delete
            t = new Right() { Name = "System.Administration.Customer.Delete" };
            Right.Insert(t, this);
            // ▲Customer


            //Right = System.Administration
            // ▼Right
            t = new Right() { Name = "System.Administration.Right" };
            Right.Insert(t, this);
            // ▲ Add
            t = new Right() { Name = "System.Administration.Right.Add" };
            Right.Insert(t, this);
            // ▲ Edit
            t = new Right() { Name = "System.Administration.Right.Edit" };
            Right.Insert(t, this);
            // ▲ Delete
            t = new Right() { Name = "System.Administration.Right.Delete" };
            Right.Insert(t, this);
            // ▲Right
            //Time = If true User can add/edit/delete his own Time
            t = new Right() { Name = "System.Time" };
            Right.Insert(t, this);
            // ▲ Select other User
            t = new Right() { Name = "System.Time.OtherUser" };
            Right.Insert(t, this);
            // ▲ Selecte other Project
            t = new Right() { Name = "System.Time.OtherProject" };
            Right.Insert(t, this);

            // ▼ Add
            t = new Right() { Name = "System.Time.Add" };
            Right.Insert(t, this);
            // ▲ Add recorde
            t = new Right() { Name = "System.Time.Add.Recorder" };
            Right.Insert(t, this);
            // ▲ Add OtherUser
            t = new Right() { Name = "System.Time.Add.OtherUser" };
            Right.Insert(t, this);
            // ▲ Add OtherProject
            t = new Right() { Name = "System.Time.Add.OtherProject" };
            Right.Insert(t, this);

            // ▼ Edit
            t = new Right() { Name = "System.Time.Edit" };
            Right.Insert(t, this);
            // ▲ Edit TimeSpan
            t = new Right() { Name = "System.Time.Edit.TimeSpan" };
            Right.Insert(t, this);
            // ▲ Edit OtherUser
            t = new Right() { Name = "System.Time.Edit.OtherUser" };
            Right.Insert(t, this);
            // ▲ Edit OtherProject
            t = new Right() { Name = "System.Time.Edit.OtherProject" };
            Right.Insert(t, this);
            // ▲ Edit Status
            t = new Right() { Name = "System.Time.Edit.Status" };
            Right.Insert(t, this);
            // ▲ Edit Payment
            t = new Right() { Name = "System.Time.Edit.Payment" };
            Right.Insert(t, this);
            // ▲ Edit Status Closed
            t = new Right() { Name = "System.Time.Edit.Status.Closed" };
            Right.Insert(t, this);
            // ▲ Edit Status Invalid
            t = new Right() { Name = "System.Time.Edit.Status.Invalid" };
            Right.Insert(t, this);

            // ▼ Delete 
            t = new Right() { Name = "System.Time.Delete" };
            Right.Insert(t, this);
            // ▲ Delete OtherUser
            t = new Right() { Name = "System.Time.Delete.OtherUser" };
            Right.Insert(t, this);
            // ▲ Delete OtherProject
            t = new Right() { Name = "System.Time.Delete.OtherProject" };
            Right.Insert(t, this);


            //Right = System.Task
            t = new Right() { Name = "System.Task" };
            Right.Insert(t, this);
            // ▲ Select other User
            t = new Right() { Name = "System.Task.OtherUser" };
            Right.Insert(t, this);
            // ▲ Select other Project
            t = new Right() { Name = "System.Task.OtherProject" };
            Right.Insert(t, this);

            // ▼ Add
            t = new Right() { Name = "System.Task.Add" };
            Right.Insert(t, this);
            // ▲ Add OtherUser
            t = new Right() { Name = "System.Task.Add.OtherUser" };
            Right.Insert(t, this);
            // ▲ Add OtherProject
            t = new Right() { Name = "System.Task.Add.OtherProject" };
            Right.Insert(t, this);

            // ▼ Edit
            t = new Right() { Name = "System.Task.Edit" };
            Right.Insert(t, this);
            // ▲ Edit OtherUser
            t = new Right() { Name = "System.Task.Edit.OtherUser" };
            Right.Insert(t, this);
            // ▲ Edit OtherProject
            t = new Right() { Name = "System.Task.Edit.OtherProject" };
            Right.Insert(t, this);

            // ▼ Delete 
            t = new Right() { Name = "System.Task.Delete" };
            Right.Insert(t, this);
            // ▲ Delete OtherUser
            t = new Right() { Name = "System.Task.Delete.OtherUser" };
            Right.Insert(t, this);
            // ▲ Delete OtherProject
            t = new Right() { Name = "System.Task.Delete.OtherProject" };
            Right.Insert(t, this);

            //Right = System.Accounting
            t = new Right() { Name = "System.Accounting" };
            Right.Insert(t, this);
            // ▲ Add
            t = new Right() { Name = "System.Accounting.Add" };
            Right.Insert(t, this);
            // ▲ Edit
            t = new Right() { Name = "System.Accounting.Edit" };
            Right.Insert(t, this);
            // ▲ Delete
            t = new Right() { Name = "System.Accounting.Delete" };
            Right.Insert(t, this);

            #endregion

            // ContinueOnConflict makes LINQ to SQL attempt every queued insert and report
            // concurrency conflicts together afterwards, instead of stopping at the first one.
            SubmitChanges(ConflictMode.ContinueOnConflict);
        }

        /// <summary>
        /// Queues the default settings through InsertSystemSettings, which skips any key already
        /// stored. Running it on a seeded database therefore adds only the missing keys and leaves
        /// existing values unchanged. All inserts are written by the single SubmitChanges at the
        /// end.
        /// </summary>
        public void CreateSystemSettings()
        {
            InsertSystemSettings(new SystemSetting()
            {
                Key = "User.Registration.Enabled",
            }.SetValue(true), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "User.Password.MinLength",
            }.SetValue(3), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "User.Username.MinLength",
            }.SetValue(6), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Time.Description.MinLength",
            }.SetValue(25), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Time.TimeSpan.MinMinutes",
            }.SetValue(15), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Time.TimeSpan.MaxMinutes",
            }.SetValue(1440), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Task.Enabled",
            }.SetValue(true), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Task.Description.MinLength",
            }.SetValue(25), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Customer.Number.Current",
            }.SetValue(1), this);

            // The braces in this and the other Format values name other keys or values, such as
            // Customer.Number.Current, the counter seeded just above. They are stored here as
            // plain text.
            InsertSystemSettings(new SystemSetting()
            {
                Key = "Customer.Number.Format",
            }.SetValue("C{Customer.Number.Current}"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Project.Number.Current",
            }.SetValue(1), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Project.Number.Format",
            }.SetValue("{DateTime.Now.Year}-{Project.Customer.Number}-P{Project.Number.Current}"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Accounting.Enabled",
            }.SetValue(true), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Accounting.Number.Current",
            }.SetValue(1), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Accounting.Number.Format",
            }.SetValue("{DateTime.Now.Year}-{Accounting.Customer.Number}-I{Accounting.Number.Current}"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "Accounting.RoundAmount",
            }.SetValue(0), this);

            // The culture is handed to SetValue as a CultureInfo object rather than as its name
            // string.
            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Culture",
            }.SetValue(new CultureInfo("de-DE")), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Format.Date",
            }.SetValue("dd.MM.yyyy"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Format.Time",
            }.SetValue("HH:mm"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Company.Name",
            }.SetValue("MyCompany"), this);

            // The only entry without a SetValue call, so it is queued with just its key and Type
            // set.
            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Company.Logo",
                Type = "Image"
            }, this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Company.Address",
            }.SetValue("Musterstraße 123"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Company.ZipCode",
            }.SetValue("10999"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Company.City",
            }.SetValue("Berlin"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Company.Country",
            }.SetValue("Germany"), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Company.Tax",
            }.SetValue(19), this);

            // The only entry that sets Locked. It stores Engine.Version as it is at the time of
            // seeding.
            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Database.Version",
                Locked = true,
            }.SetValue(Engine.Version), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Application.AllowAutomaticLogin",
            }.SetValue(true), this);

            InsertSystemSettings(new SystemSetting()
            {
                Key = "General.Translation.ShowMissingTranslations",
            }.SetValue(false), this);

            this.SubmitChanges();
        }

        /// <summary>
        /// Every call passes this as db. The check reads rows already in the database, not pending
        /// inserts, so two entries with the same key in one call would both be queued.
        /// </summary>
        private void InsertSystemSettings(SystemSetting ss, Database db)
        {
            // Both sides are lowercased, so the match ignores case. An existing key
            // "general.culture" stops "General.Culture" from being inserted. A null Key on ss
            // throws here before anything is queued.
            if (db.SystemSettings.Count(s => s.Key.ToLower() == ss.Key.ToLower()) == 0)
                db.SystemSettings.InsertOnSubmit(ss);
        }

        /// <summary>
        /// Chooses the branch from the simple name of the type argument, not from the object's
        /// runtime type. Delete&lt;object&gt;(customer) therefore falls to the default case and
        /// throws. Each branch only marks rows with DeleteOnSubmit, and the caller's SubmitChanges
        /// writes them.
        /// </summary>
        public void Delete<T>(T obj)
        {
            switch (typeof(T).Name)
            {
                case "Customer": // Customer
                    Customer customer = obj as Customer;
                    // Deletes a customer's projects and everything below them first, so no project
                    // is left pointing to a missing customer. The projects are read in full first,
                    // so no reader stays open while each project's rows are queried.
                    foreach (Project pro in Projects.Where(pr => pr.CustomerID == customer.ID).ToList())
                    {
                        // The recursive call queues the project's user links, tasks and times
                        // before the project itself.
                        Delete<Project>(pro);
                    }

                    Customers.DeleteOnSubmit(customer);

                    break;
                case "Project": // Project
                    Project project = obj as Project;
                    // Rows pointing at the project are queued before the project. For example, a
                    // project with two tasks and three times queues five child deletes, its user
                    // links and then one project delete.
                    UserProjects.DeleteAllOnSubmit(UserProjects.Where(uip => uip.ProjectID == project.ID));
                    // Deleting tasks in bulk here matches Delete<Task>, which does nothing beyond
                    // DeleteOnSubmit for a single task.
                    Tasks.DeleteAllOnSubmit(Tasks.Where(ta => ta.ProjectID == project.ID));
                    Times.DeleteAllOnSubmit(Times.Where(ti => ti.ProjectID == project.ID));

                    Projects.DeleteOnSubmit(project);

                    break;
                case "Task": // Task
                    Task task = obj as Task;
                    Tasks.DeleteOnSubmit(task);
                    break;
                case "Time": // Time
                    Time time = obj as Time;

                    Times.DeleteOnSubmit(time);
                    break;
                case "Invoice": // Invoice
                    Invoice invoice = obj as Invoice;

                    // Only the link rows between the invoice and its times are removed. The Time
                    // rows themselves stay.
                    InvoiceTimes.DeleteAllOnSubmit(InvoiceTimes.Where(invoicet => invoicet.InvoiceID == invoice.ID));
                    Invoices.DeleteOnSubmit(invoice);
                    break;
                case "User": // User
                    User user = obj as User;
                    // Removes the user's project links, tasks, times, settings and rights before
                    // the user row.
                    UserProjects.DeleteAllOnSubmit(UserProjects.Where(uip => uip.UserID == user.ID));
                    // Delete(userTask) infers T as Task, so it takes the Task branch. That branch
                    // runs no query, so iterating the open Tasks query while deleting does not
                    // start a second query. The same holds for the Times loop below.
                    foreach (Task userTask in Tasks.Where(userts => userts.UserID == user.ID))
                    {
                        Delete(userTask);
                    }
                    foreach (Time userTime in Times.Where(userti => userti.UserID == user.ID))
                    {
                        Delete(userTime);
                    }
                    UserSettings.DeleteAllOnSubmit(UserSettings.Where(userset => userset.UserID == user.ID));
                    UserRights.DeleteAllOnSubmit(UserRights.Where(userr => userr.UserID == user.ID));

                    Users.DeleteOnSubmit(user);
                    break;
                default:
                    // Any type argument whose name matches none of the cases above ends here, and
                    // nothing is queued.
                    throw new Exception("Objects of Type " + typeof(T).Name + " can't be deleted!");
            }
        }
    }
}
