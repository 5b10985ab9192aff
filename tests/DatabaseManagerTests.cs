/*
 * Drives the DatabaseManager main window through its own handlers: the password prompt at start,
 * the database type combo, saving settings, checking, creating and updating a database,
 * synchronizing settings and rights, recreating the admin account, backup and import, and the help
 * link. Handlers are invoked by reflection through Env.Call on a window from Env.Manager or
 * Env.NewDatabase. Env.Dialogs answers the modal windows and returns the message boxes as
 * "caption: text". Each test builds its own database file by name, and the constructor rewrites
 * the shared settings first so one test's saved changes do not leak into the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DatabaseManager;
using Library;
using Library.Definitions;
using Library.Helper;
using Xunit;

namespace Tests
{
    public class DatabaseManagerTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the connection and password are reset
        /// before each one.
        /// </summary>
        public DatabaseManagerTests()
        {
            Env.WriteSettings();
        }

        /// <summary>
        /// Showing the form brings up the password prompt, and a null password cancels it. messages
        /// holds every message box seen meanwhile.
        /// </summary>
        private static frmMain Open(string password, out List<string> messages)
        {
            frmMain form = new frmMain();
            messages = Env.Dialogs(() => form.Show(), password);
            return form;
        }

        [Fact]
        public void RightPasswordOpensTheMainWindow()
        {
            List<string> messages;
            frmMain form = Open(Env.Password, out messages);
            Assert.True(form.Visible && !form.IsDisposed);
            // The combo and text box show the settings Env.WriteSettings saved.
            Assert.Equal("SQLCE", Env.Get<ComboBox>(form, "inpDatabase").Text);
            Assert.Equal(Env.Connection("Tests"), Env.Get<TextBox>(form, "inpConnectionString").Text);
            // 1.0.4 is the application's version and the target of the updates tested below.
            Assert.Equal("1.0.4", Env.Get<Label>(form, "lblVersionApp").Text);
            Assert.Empty(messages);
            form.Close();
        }

        [Fact]
        public void WrongPasswordOrCancelClosesTheProgram()
        {
            List<string> messages;
            frmMain wrong = Open("wrong", out messages);
            // A wrong password shows exactly one message box and closes the window, while
            // cancelling closes it without any message.
            Assert.Equal(new[] { "Password is incorrect!: Access denied" }, messages);
            // The window counts as closed when it is either disposed or hidden.
            Assert.True(wrong.IsDisposed || !wrong.Visible);

            frmMain cancelled = Open(null, out messages);
            Assert.Empty(messages);
            Assert.True(cancelled.IsDisposed || !cancelled.Visible);
        }

        [Fact]
        public void TypeComboSetsTheDefaultConnectionStringOfEachType()
        {
            List<string> messages;
            frmMain form = Open(Env.Password, out messages);
            ComboBox type = Env.Get<ComboBox>(form, "inpDatabase");
            TextBox connection = Env.Get<TextBox>(form, "inpConnectionString");

            // Changing the type writes straight into the engine settings and fills in that type's
            // default connection. No MSSQL server is reached, so the database version shows
            // Unknown.
            type.SelectedItem = "MSSQL";
            Assert.Equal(EngineSettingsDatabase.MSSQL, Engine.Instance.Settings.Database);
            Assert.Equal("Server=LOCALHOST\\SQLEXPRESS;Database=TimeCollect;Trusted_Connection=True;", connection.Text);
            Assert.Equal("Unknown", Env.Get<Label>(form, "lblVersionDB").Text);

            type.SelectedItem = "SQLCE";
            Assert.Equal(EngineSettingsDatabase.SQLCE, Engine.Instance.Settings.Database);
            // Switching back puts in the SQLCE default connection, not the test connection that
            // was there before.
            Assert.Equal("Data Source=LocalDatabase.sdf;", Engine.Instance.Settings.ConnectionString);
            form.Close();
        }

        [Fact]
        public void SaveAndExitWritesSettingsThatTheNextStartUses()
        {
            List<string> messages;
            frmMain form = Open(Env.Password, out messages);
            Env.Get<TabControl>(form, "tabControl1").SelectedIndex = 1;
            TextBox password = Env.Get<TextBox>(form, "inpDMPassword");
            TextBox connection = Env.Get<TextBox>(form, "inpConnectionString");
            password.Text = "changed";
            // WriteValue pushes the text into the bound settings object at once instead of waiting
            // for validation.
            password.DataBindings[0].WriteValue();
            connection.Text = "Data Source=Other.sdf;";
            connection.DataBindings[0].WriteValue();
            // Saving writes the settings and closes the window.
            Env.Get<Button>(form, "btnSave").PerformClick();
            Assert.True(form.IsDisposed || !form.Visible);

            // The new password must not appear in plain text in the settings file, yet reloading
            // the settings gives the plain value back.
            Assert.DoesNotContain("changed", File.ReadAllText(Paths.EngineSettingsFile));
            Engine.Instance.LoadSettings();
            Assert.Equal("Data Source=Other.sdf;", Engine.Instance.Settings.ConnectionString);
            Assert.Equal("changed", Engine.Instance.Settings.Password);
            Assert.Equal(EngineSettingsDatabase.SQLCE, Engine.Instance.Settings.Database);

            // The next start accepts the changed password, which shows that the saved settings are
            // used.
            frmMain next = Open("changed", out messages);
            Assert.True(next.Visible && !next.IsDisposed);
            next.Close();
        }

        [Fact]
        public void CheckDatabaseTellsMissingUpToDateOutdatedAndError()
        {
            // Env.Manager only points the settings at the file. Deleting the file then makes the
            // check report a missing database.
            frmMain form = Env.Manager(Env.Connection("Missing"));
            File.Delete(Path.Combine(Env.Dir, "Missing.sdf"));
            Assert.Contains("doesn't exist", Env.Dialogs(() => Env.Call(form, "btnCheckDB_Click", null, EventArgs.Empty)).Single());
            // The check must not create the file as a side effect.
            Assert.False(File.Exists(Path.Combine(Env.Dir, "Missing.sdf")));

            form = Env.NewDatabase("Check");
            Assert.Equal(": Database is up-to-date!", Env.Dialogs(() => Env.Call(form, "btnCheckDB_Click", null, EventArgs.Empty)).Single());
            Assert.Equal("1.0.4", Env.Get<Label>(form, "lblVersionDB").Text);

            using (Database db = new Database(Engine.Instance.Settings))
            {
                // Lowering the stored version below the application's 1.0.4 makes the same check
                // report an outdated database.
                SystemSetting.Get("General.Database.Version", db).SetValue("1.0.3");
                db.SubmitChanges();
            }
            Assert.Equal(": Database needs to be updated to version 1.0.4", Env.Dialogs(() => Env.Call(form, "btnCheckDB_Click", null, EventArgs.Empty)).Single());

            File.WriteAllText(Path.Combine(Env.Dir, "Broken.sdf"), "this is no database file at all");
            Engine.Instance.Settings.ConnectionString = Env.Connection("Broken");
            // A file that is not a database gives an error message and resets the shown version to
            // Unknown.
            Assert.StartsWith("Database Check Error: ", Env.Dialogs(() => Env.Call(form, "btnCheckDB_Click", null, EventArgs.Empty)).Single());
            Assert.Equal("Unknown", Env.Get<Label>(form, "lblVersionDB").Text);
        }

        [Fact]
        public void CreateMakesSchemaSettingsRightsAndAdminThenUpdatesAnOlderVersion()
        {
            frmMain form = Env.NewDatabase("Create");
            using (Database db = new Database())
            {
                // A new database holds 29 system settings, 56 rights and one user, Admin. Its
                // password is the SHA1 hash of its own name, and its only right is
                // System.Administrator.
                Assert.Equal(29, db.SystemSettings.Count());
                Assert.Equal(56, db.Rights.Count());
                User admin = db.Users.Single();
                Assert.Equal("Admin", admin.Username);
                Assert.Equal(HashHelper.GetSHA1Hash("Admin"), admin.Password);
                Assert.Equal("System.Administrator", db.UserRights.Single(r => r.UserID == admin.ID).Right.Name);
            }

            DoWorkEventArgs work = new DoWorkEventArgs(null);
            // DoCreate on a database that is already current changes nothing and says so.
            Assert.Equal("Database Update: Database is up-to-date!", Env.Dialogs(() => Env.Call(form, "DoCreate", null, work)).Single());

            SetVersion("1.0.3");
            // On an older version DoCreate asks before updating, and answering No leaves the
            // version at 1.0.3.
            Env.Dialogs(() => Env.Call(form, "DoCreate", null, work), answer: DialogResult.No);
            Assert.Equal("1.0.3", Version());
            var messages = Env.Dialogs(() => Env.Call(form, "DoCreate", null, work), answer: DialogResult.Yes);
            // Answering Yes updates the database, and the last message box reports the new
            // version.
            Assert.Equal("Database Update: Database successfull updated to\nVersion: 1.0.4", messages.Last());
            Assert.Equal("1.0.4", Version());
        }

        /// <summary>
        /// Writes the schema version setting directly, so that DoCreate sees an older database.
        /// </summary>
        private static void SetVersion(string version)
        {
            using (Database db = new Database())
            {
                SystemSetting.Get("General.Database.Version", db).SetValue(version);
                db.SubmitChanges();
            }
        }

        /// <summary>
        /// Reads the version through a new Database each time, so every check sees what was last
        /// submitted.
        /// </summary>
        private static string Version()
        {
            using (Database db = new Database())
                return SystemSetting.Get("General.Database.Version", db).GetValue<string>();
        }

        [Fact]
        public void SynchronizeSystemSettingsAddsMissingKeysAndKeepsValues()
        {
            frmMain form = Env.NewDatabase("SyncSettings");
            using (Database db = new Database())
            {
                SystemSetting.Get("General.Company.Name", db).SetValue("ACME");
                // Changing one value and deleting one key lets the checks below tell added keys
                // from overwritten ones.
                SystemSetting.Delete(new SystemSetting { Key = "Task.Enabled" }, db);
                db.SubmitChanges();
            }
            Assert.Equal("Synchronization done!: SystemSettings Synchronization", Env.Dialogs(() => Env.Call(form, "btnSystemSettings_Click", null, EventArgs.Empty)).Single());
            using (Database db = new Database())
            {
                Assert.Equal(29, db.SystemSettings.Count());
                Assert.Equal("ACME", SystemSetting.Get("General.Company.Name", db).GetValue<string>());
                // The deleted key comes back with a true default and the count returns to 29,
                // while the changed company name is kept.
                Assert.True(SystemSetting.Get("Task.Enabled", db).GetValue<bool>());
            }
        }

        [Fact]
        public void SynchronizeRightsAddsOnlyMissingRights()
        {
            frmMain form = Env.NewDatabase("SyncRights");
            using (Database db = new Database())
            {
                // Removing one right drops the count from 56 to 55; synchronizing must add back
                // only that right, and only once.
                Right.Delete(new Right { Name = "System.Time.Add" }, db);
                db.SubmitChanges();
                Assert.Equal(55, db.Rights.Count());
            }
            Assert.Equal("Synchronization done!: Rights Synchronization", Env.Dialogs(() => Env.Call(form, "btnRights_Click", null, EventArgs.Empty)).Single());
            using (Database db = new Database())
            {
                Assert.Equal(56, db.Rights.Count());
                Assert.Equal(1, db.Rights.Count(r => r.Name == "System.Time.Add"));
            }
        }

        [Fact]
        public void CreateAdminAccountResetsThePasswordOrCreatesTheAccount()
        {
            frmMain form = Env.NewDatabase("Admin");
            using (Database db = new Database())
            {
                // The admin password is spoiled first so that the reset can be seen.
                db.Users.Single(u => u.Username == "Admin").Password = "x";
                db.SubmitChanges();
            }
            Assert.StartsWith("Admin-Account: Admin already exist", Env.Dialogs(() => Env.Call(form, "btnCreateAdmin_Click", null, EventArgs.Empty)).Single());
            using (Database db = new Database())
            {
                // Clicking while Admin exists resets its password to the hash of "Admin".
                Assert.Equal(HashHelper.GetSHA1Hash("Admin"), db.Users.Single(u => u.Username == "Admin").Password);
                // Texts that differ only in a non-ASCII letter must hash differently.
                Assert.NotEqual(HashHelper.GetSHA1Hash("Passwort ä"), HashHelper.GetSHA1Hash("Passwort ö"));
                db.Delete(db.Users.Single(u => u.Username == "Admin"));
                db.SubmitChanges();
            }
            // With the account deleted, the same button creates it again, with the administrator
            // right.
            Assert.StartsWith("Admin-Account: Admin created", Env.Dialogs(() => Env.Call(form, "btnCreateAdmin_Click", null, EventArgs.Empty)).Single());
            using (Database db = new Database())
            {
                User admin = db.Users.Single(u => u.Username == "Admin");
                Assert.Equal("System.Administrator", db.UserRights.Single(r => r.UserID == admin.ID).Right.Name);
            }
        }

        [Fact]
        public void BackupWritesEveryTableAndImportBringsTheRowsBack()
        {
            frmMain form = Env.NewDatabase("Backup");
            // One invoice of 90 minutes at 60 an hour, so both the amount and the payment come to
            // 90.
            Guid invoiceId = Data.Invoice("Backup Ltd", 90, 60m).ID;
            string folder = Path.Combine(Env.Dir, "Backup");
            Directory.CreateDirectory(folder);

            DoWorkEventArgs backup = new DoWorkEventArgs(folder);
            Env.Call(form, "DoBackup", null, backup);
            Assert.True((bool)backup.Result);
            // Eleven files are expected, one for each table that Data.Counts counts.
            Assert.Equal(11, Directory.GetFiles(folder, "*.backup").Length);

            int[] before = Data.Counts();
            using (Database db = new Database())
            {
                // Customers and times are deleted so that the counts and the invoice checks after
                // the import can show the rows come back.
                db.Customers.DeleteAllOnSubmit(db.Customers);
                db.Times.DeleteAllOnSubmit(db.Times);
                db.SubmitChanges();
            }
            DoWorkEventArgs import = new DoWorkEventArgs(folder);
            // A successful import shows no message box and sets Result to true.
            Assert.Empty(Env.Dialogs(() => Env.Call(form, "DoImport", null, import)));
            Assert.True((bool)import.Result);
            Assert.Equal(before, Data.Counts());
            using (Database db = new Database())
            {
                Invoice invoice = db.Invoices.Single(i => i.ID == invoiceId);
                Assert.Equal("Backup Ltd", invoice.Project.Customer.Name);
                Assert.Equal(90m, invoice.Amount);
                // The payment is worked out from the restored time's duration and wage, so this
                // checks that both survived the round trip.
                Assert.Equal(90m, invoice.InvoiceTimes.Single().Time.GetPayment());
            }

            // A folder without backups, or with one table's backup missing, leaves the data as it was.
            string partial = Path.Combine(Env.Dir, "PartialBackup");
            Directory.CreateDirectory(partial);
            // Every file except the times backup is copied, which gives a backup set with one
            // table missing.
            foreach (string file in Directory.GetFiles(folder).Where(f => !f.EndsWith("Times.backup")))
                File.Copy(file, Path.Combine(partial, Path.GetFileName(file)), true);
            foreach (string source in new[] { Path.Combine(Env.Dir, "EmptyBackup"), partial })
            {
                Directory.CreateDirectory(source);
                import = new DoWorkEventArgs(source);
                // import is reassigned before each run, and the lambda reads the variable when
                // Dialogs calls it, so each run uses its own folder.
                Assert.StartsWith("Error while importing backup: Error while Importing: ", Env.Dialogs(() => Env.Call(form, "DoImport", null, import)).Single());
                Assert.False((bool)import.Result);
                // A failed import leaves every table's count as it was before.
                Assert.Equal(before, Data.Counts());
            }
        }

        [Fact]
        public void HelpLinkSwallowsAMissingBrowser()
        {
            frmMain form = Env.Manager();
            string path = Environment.GetEnvironmentVariable("PATH");
            // With PATH pointing only at the test folder no browser can start; the test passes as
            // long as the handler throws nothing.
            Environment.SetEnvironmentVariable("PATH", Env.Dir);
            try
            {
                Env.Call(form, "linkHelp_LinkClicked", null, null);
            }
            finally
            {
                // PATH is restored in finally so that later tests can find programs again.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
