/*
 * Checks the library's business rules against databases made fresh for each test through
 * Env.NewDatabase: number generation, invoice calculation, rights matching, per-user settings
 * saved on logout, cascading deletes, typed system settings, translations, the UI registry, the
 * database worker and the progress form. Records come from Data.Invoice. Tests that log a user in
 * set User.Current back to null at the end, so the next test starts logged out. The progress form
 * test runs through Env.Ui because its worker posts back to the thread that Env sets up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Library;
using Library.Definitions;
using Library.Design;
using Library.Helper;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        public LibraryTests()
        {
            // Restores the test connection and password before each test, since xUnit creates a
            // new instance for every test.
            Env.WriteSettings();
        }

        [Fact]
        public void NumbersCountUpOncePerFormattedNumber()
        {
            Env.NewDatabase("Numbers");
            string year = DateTime.Now.Year.ToString();
            // 90 minutes at 60 an hour gives 90. The first customer, project and invoice each get
            // number 1, and the project and invoice numbers carry the year in front.
            Invoice first = Data.Invoice("ACME Ltd", 90, 60);
            Assert.Equal("C1", first.Project.Customer.Number);
            Assert.Equal(year + "-C1-P1", first.Project.Number);
            Assert.Equal(year + "-C1-I1", first.Number);
            Assert.Equal(90m, first.Amount);

            Invoice second = Data.Invoice("Beta", 30, 100);
            // The invoice counter is shared across customers, so the second customer's first
            // invoice is I2, not I1.
            Assert.Equal(year + "-C2-I2", second.Number);
            // The customer counter holds the next number to hand out, which is 3 after C1 and C2.
            using (Database db = new Database())
                Assert.Equal(3, Engine.Instance.GetSystemSetting("Customer.Number.Current", db).GetValue<int>());
        }

        [Fact]
        public void CalculateFollowsThePaymentKindAndRounds()
        {
            Env.NewDatabase("Calculate");
            Invoice invoice = new Invoice { Project = new Project { Payment = ProjectPayment.Time, Budget = 500 } };
            Time time = new Time { WageHour = 50 };
            // 61 minutes at 50 an hour is 50.8333, paid as 50.83, while the invoice amount rounds
            // to a whole 51.
            time.Begin = time.End.AddMinutes(-61);
            invoice.InvoiceTimes.Add(new InvoiceTime { Time = time });
            Assert.Equal(50.83m, time.GetPayment());
            invoice.Calculate();
            Assert.Equal(51m, invoice.Amount);

            invoice.Project.Payment = ProjectPayment.Project;
            invoice.Calculate();
            // A project-paid invoice takes the project budget of 500, whatever the times add up
            // to.
            Assert.Equal(500m, invoice.Amount);

            invoice.Project.Payment = ProjectPayment.None;
            invoice.Calculate();
            // With no payment kind the amount is zero.
            Assert.Equal(0m, invoice.Amount);

            invoice.Project.Payment = ProjectPayment.Project;
            invoice.Status = InvoiceStatus.Open;
            invoice.Calculate();
            // Once the status is Open, Calculate gives 0 even for a project payment.
            Assert.Equal(0m, invoice.Amount);
        }

        [Fact]
        public void HasRightMatchesExactWildcardAndAdministrator()
        {
            Env.NewDatabase("Rights");
            using (Database db = new Database())
            {
                User tester = new User { Username = "Tester" };
                db.Users.InsertOnSubmit(tester);
                // The new user holds only System.Time.Add.
                db.UserRights.InsertOnSubmit(new UserRight { User = tester, Right = db.Rights.Single(r => r.Name == "System.Time.Add") });
                db.SubmitChanges();
                User.Current = tester;
            }
            // Matching ignores case, and a trailing * matches any right under that prefix.
            Assert.True(User.HasRight("system.time.add"));
            Assert.False(User.HasRight("System.Time.Edit"));
            Assert.True(User.HasRight("System.Time.*"));
            Assert.False(User.HasRight("System.Task.*"));

            using (Database db = new Database())
                User.Current = db.Users.Single(u => u.Username == "Admin");
            // Admin holds System.Administrator, which grants every right, including plugin
            // wildcards.
            Assert.True(User.HasRight("System.Task.Delete"));
            Assert.True(User.HasRight("Plugin.*"));
            // Logging out keeps later tests from running as Admin.
            User.Current = null;
        }

        [Fact]
        public void UserSettingsAreSavedOnLogOut()
        {
            Env.NewDatabase("UserSettings");
            User admin;
            using (Database db = new Database())
                admin = db.Users.Single(u => u.Username == "Admin");
            User.Current = admin;
            Assert.Equal("Admin", User.Current.Username);
            User.SetUserSetting("Main.Columns", 5);
            // Logging out saves the setting and clears it from view, so it is not visible while
            // nobody is logged in.
            User.Current = null;
            Assert.False(User.HasUserSetting("Main.Columns"));

            User.Current = admin;
            // Logging in again reloads the setting, and its key ignores case.
            Assert.Equal(5, User.GetUserSetting<int>("main.columns"));
            User.SetUserSetting("Main.Columns", 6);
            User.Current = null;
            User.Current = admin;
            Assert.Equal(6, User.GetUserSetting<int>("Main.Columns"));
            // A missing key gives the default that was passed, or the type's default when none is
            // given.
            Assert.Equal("x", User.GetUserSetting("Main.Other", "x"));
            Assert.Equal(0, User.GetUserSetting<int>("Main.Missing"));
            // Double values are refused, and the failed set stores nothing.
            Assert.Throws<NotSupportedException>(() => User.SetUserSetting("Main.Ratio", 1.5));
            Assert.False(User.HasUserSetting("Main.Ratio"));
            User.Current = null;

            // A setting cached while nobody is logged in gives way to the user's stored one.
            User.SetUserSetting("Main.Columns", 7);
            // The stored 6 wins over the 7 set while logged out.
            User.Current = admin;
            Assert.Equal(6, User.GetUserSetting<int>("Main.Columns"));
            User.Current = null;
        }

        [Fact]
        public void DeleteCustomerRemovesItsProjectsTasksAndTimes()
        {
            Env.NewDatabase("Delete");
            Invoice invoice = Data.Invoice("Gone Ltd", 30, 60);
            Invoice kept = Data.Invoice("Kept Ltd", 30, 60);
            using (Database db = new Database())
            {
                // A task on the project that is about to be deleted checks that the delete
                // cascades through tasks too.
                db.Tasks.InsertOnSubmit(new Library.Definitions.Task { Name = "Task", ProjectID = invoice.ProjectID, UserID = db.Users.Single().ID });
                db.SubmitChanges();
                // Deleting the customer must take its project, times and task with it and leave
                // the other customer's rows.
                db.Delete(db.Customers.Single(c => c.Name == "Gone Ltd"));
                db.SubmitChanges();
            }
            using (Database db = new Database())
            {
                Assert.Equal("Kept Ltd", db.Customers.Single().Name);
                Assert.Equal(kept.ProjectID, db.Projects.Single().ID);
                Assert.Equal(kept.ProjectID, db.Times.Single().ProjectID);
                Assert.Empty(db.Tasks);
                // Delete is generic, and a type it does not handle throws with this message.
                Exception e = Assert.ThrowsAny<Exception>(() => db.Delete<object>(db.Customers.Single()));
                Assert.Equal("Objects of Type Object can't be deleted!", e.Message);
            }
        }

        [Fact]
        public void SystemSettingsKeepTheirTypedValues()
        {
            Env.NewDatabase("Typed");
            // Without a database argument the lookup reads the cache, and an unknown key gives
            // null.
            Assert.Null(Engine.Instance.GetSystemSetting("No.Such.Key"));
            // Keys ignore case, and a new database's culture setting is de-DE.
            Assert.Equal(new CultureInfo("de-DE"), Engine.Instance.GetSystemSetting("general.culture").GetValue<CultureInfo>());
            using (Database db = new Database())
            {
                Engine.Instance.GetSystemSetting("General.Company.Logo", db).SetValue(new Bitmap(7, 5), ImageFormat.Png);
                SystemSetting.Insert(new SystemSetting { Key = "Test.Color" }.SetValue(Color.Red), db);
                SystemSetting.Insert(new SystemSetting { Key = "Test.Decimal" }.SetValue(12.5m), db);
                db.SubmitChanges();
            }
            // Values written through a database become visible to cached lookups only after
            // recaching.
            Engine.Instance.CacheSystemSettings();
            SystemSetting logo = Engine.Instance.GetSystemSetting("General.Company.Logo");
            Assert.Equal(new Size(7, 5), logo.GetValue<Image>().Size);
            // SaveImage adds the extension of the stored format to the given name and returns the
            // full path.
            string file = logo.SaveImage(Env.Dir, "logo");
            Assert.Equal(Path.Combine(Env.Dir, "logo.png"), file);
            Assert.Equal(new Size(7, 5), Image.FromFile(file).Size);
            // Colors are compared by ARGB because Color equality also takes the name into account.
            Assert.Equal(Color.Red.ToArgb(), Engine.Instance.GetSystemSetting("Test.Color").GetValue<Color>().ToArgb());
            Assert.Equal(12.5m, Engine.Instance.GetSystemSetting("Test.Decimal").GetValue<decimal>());
        }

        [Fact]
        public void TranslationsAreNamespacedWithEnglishFallbackAndMissingKeysShown()
        {
            Env.NewDatabase("Translation");
            string dir = Path.Combine(Env.Dir, "Languages");
            Directory.CreateDirectory(dir);
            // The English file gives one entry as a Value attribute and the other as element text.
            // German has only File, so Only falls back to English.
            File.WriteAllText(Path.Combine(dir, "en.xml"), "<Translation><Main><Menu><String Key=\"File\" Value=\"File\" /><String Key=\"Only\">Only English</String></Menu></Main></Translation>");
            File.WriteAllText(Path.Combine(dir, "de.xml"), "<Translation><Main><Menu><String Key=\"File\" Value=\"Datei\" /></Menu></Main></Translation>");

            TranslationManager manager = new TranslationManager();
            manager.AddLanguageFolder(dir);
            manager.Initialize();
            manager.SetCultureInfo(new CultureInfo("de"));
            // A string can be asked for as namespace plus key or as one dotted key, in any case,
            // and a missing key comes back as the key in braces.
            Assert.Equal("Datei", manager.GetString("Main.Menu", "File"));
            Assert.Equal("Only English", manager.GetString("main.menu.only"));
            Assert.Equal("{Main.Menu.Missing}", manager.GetString("Main.Menu.Missing"));
            Assert.True(manager.Add("Main.Menu.New", "Neu"));
            // Update on a key that is not yet present adds it, as Exists confirms.
            manager.Update("Main.Menu.Close", "Schließen");
            Assert.Equal("Neu", manager.GetString("Main.Menu.New"));
            Assert.True(manager.Exists("Main.Menu.Close"));

            ToolStripMenuItem item = new ToolStripMenuItem("File");
            TranslationContainer container = new TranslationContainer("Main.Menu");
            container.AddBinding(item);
            // The container binds the item under Main.Menu by its current text, so translating
            // turns File into Datei.
            manager.Translate(container);
            Assert.Equal("Datei", item.Text);
        }

        [Fact]
        public void UiRegistryAnswersByKeyAndType()
        {
            UI ui = new UI();
            // An unknown key gives null, while a known key with no items of the requested type
            // gives an empty result.
            Assert.Null(ui.GetObjects<ToolStripItem>("Main.Admin"));
            ToolStripMenuItem item = new ToolStripMenuItem("Entry");
            ui.AddObject("Main.Admin", item);
            Assert.Same(item, ui.GetObjects<ToolStripItem>("main.admin").Single());
            Assert.Empty(ui.GetObjects<ToolStripButton>("Main.Admin"));
            // Keys ignore case for add, get and remove, and removing the last object removes the
            // key.
            ui.RemoveObject("MAIN.ADMIN", item);
            Assert.False(ui.HasObjects("Main.Admin"));

            Assert.Null(ui.GetResponse<List<Guid>>("Times.SelectedItems"));
            // Without a handler GetResponse gives null, and a handler receives the key
            // lower-cased, as echoing it back shows.
            ui.ResponseEvent += key => key;
            Assert.Equal("times.selecteditems", ui.GetResponse<string>("Times.SelectedItems"));
        }

        [Fact]
        public void RequestRunRaisesRunRequestetAndRunsTheWorker()
        {
            DatabaseWorker worker = new DatabaseWorker();
            bool requested = false;
            ManualResetEvent done = new ManualResetEvent(false);
            object argument = null;
            // RunRequestet is raised within RequestRun, so it is checked before waiting. DoWork
            // runs elsewhere and is awaited for up to five seconds.
            worker.RunRequestet += delegate { requested = true; };
            worker.DoWork += (s, e) => { argument = e.Argument; done.Set(); };
            worker.RequestRun("work");
            Assert.True(requested);
            Assert.True(done.WaitOne(5000));
            Assert.Equal("work", argument);
        }

        [Fact]
        public void ProgressFormRunsItsWorkerAndClosesWhenDone()
        {
            // Runs on Env's UI thread because the worker posts its progress and completion there.
            // ShowDialog returns once the worker has finished and the form has closed itself.
            Env.Ui(() =>
            {
                ProgressForm form = new ProgressForm("Progress");
                form.WorkerArguments = "argument";
                object argument = null;
                form.Worker.DoWork += (s, e) => { argument = e.Argument; form.Worker.ReportProgress(50, "Half"); };
                form.ShowDialog();
                Assert.Equal("argument", argument);
                Assert.False(form.Visible);
            });
        }
    }
}
