/*
 * Main window of a tool that manages the application's database through the shared Engine
 * settings. It chooses the database type and connection string, creates or updates the schema,
 * synchronizes rights and system settings, resets the Admin account, and writes or restores
 * per-table backups. A password check when the form loads gates all access, and the settings,
 * bound to text boxes, are saved only by Save and Exit. Long tasks run on a ProgressForm worker
 * whose DoWork handler reads the proForm field to report progress, and every completion handler
 * refreshes the version labels through GetVersions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Library.Definitions;
using Library;
using Library.Helper;
using Library.Design;

namespace DatabaseManager
{
  public partial class frmMain : Form
  {
    /// <summary>
    /// Progress dialog of the task currently running. Each Backup, Create and Import click replaces
    /// it, and the DoWork handlers read it to call Worker.ReportProgress, so it must be assigned
    /// before the dialog is shown.
    /// </summary>
    private ProgressForm proForm = null;

    public frmMain()
    {
      // Engine is constructed and its settings initialized before the controls exist, because the
      // Load handler and every button read Engine.Instance.Settings.
      new Engine();
      Engine.Instance.InitializeSettings();

      InitializeComponent();
    }

    /// <summary>
    /// Asks for the manager password first; only when it matches Settings.Password are the database
    /// types listed, the settings bound and the versions read. Cancelling or a wrong password
    /// closes the form, which still runs FormClosing.
    /// </summary>
    private void frmMain_Load(object sender, EventArgs e)
    {
      frmPassword pass = new frmPassword();
      if(pass.ShowDialog() == DialogResult.OK)
      {
        if(pass.inpPassword.Text != Engine.Instance.Settings.Password)
        {
          MessageBox.Show("Access denied", "Password is incorrect!");
          this.Close();
        }
        else
        {
          // Fills the list with every EngineSettingsDatabase name, so the selected text can later
          // be parsed back with Enum.Parse.
          foreach(String _db in Enum.GetNames(typeof(EngineSettingsDatabase)))
            inpDatabase.Items.Add(_db);
          // Selecting the stored type raises SelectedIndexChanged; because Settings.Database
          // already equals it, the handler keeps the saved connection string and only refreshes
          // the versions.
          inpDatabase.Text = Engine.Instance.Settings.Database.ToString();

          // The bindings copy edits in these boxes into the settings object; nothing is written to
          // disk until btnSave calls SaveSettings.
          this.inpConnectionString.DataBindings.Add("Text", Engine.Instance.Settings, "ConnectionString");
          this.inpDMPassword.DataBindings.Add("Text", Engine.Instance.Settings, "Password");

          GetVersions();
        }
      }
      else
        this.Close();
    }

    private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Runs on every close, including after a rejected or cancelled password in Load.
      Engine.Instance.Close();
    }

    /// <summary>
    /// Maps the chosen type to Settings.Database and installs that type's default connection string
    /// only when the type actually changes; for example, switching from MSSQL to SQLCE replaces the
    /// string with the local .sdf source. The text box is set by hand as well because the bound
    /// value was changed in code. A name matching neither branch changes no setting but still
    /// refreshes the versions.
    /// </summary>
    private void inpDatabase_SelectedIndexChanged(object sender, EventArgs e)
    {
      if((EngineSettingsDatabase)Enum.Parse(typeof(EngineSettingsDatabase), inpDatabase.Text) == EngineSettingsDatabase.SQLCE)
      {
        if(Engine.Instance.Settings.Database != EngineSettingsDatabase.SQLCE)
        {
          Engine.Instance.Settings.ConnectionString = "Data Source=LocalDatabase.sdf;";
          inpConnectionString.Text = Engine.Instance.Settings.ConnectionString;
        }

        Engine.Instance.Settings.Database = EngineSettingsDatabase.SQLCE;
      }
      if((EngineSettingsDatabase)Enum.Parse(typeof(EngineSettingsDatabase), inpDatabase.Text) == EngineSettingsDatabase.MSSQL)
      {
        if(Engine.Instance.Settings.Database != EngineSettingsDatabase.MSSQL)
        {
          Engine.Instance.Settings.ConnectionString = "Server=LOCALHOST\\SQLEXPRESS;Database=TimeCollect;Trusted_Connection=True;";
          inpConnectionString.Text = Engine.Instance.Settings.ConnectionString;
        }

        Engine.Instance.Settings.Database = EngineSettingsDatabase.MSSQL;
      }

      GetVersions();
    }

    private void btnSystemSettings_Click(object sender, EventArgs e)
    {
      // Opens a short-lived Database on the current settings for this one call; the message
      // appears only if CreateSystemSettings returns without throwing.
      using(Database database = new Database(Engine.Instance.Settings))
      {
        database.CreateSystemSettings();
        MessageBox.Show("SystemSettings Synchronization", "Synchronization done!");
      }
    }

    private void btnRights_Click(object sender, EventArgs e)
    {
      // Same pattern as system settings, for the rights list that btnCreateAdmin and DoCreate look
      // up by name.
      using(Database database = new Database(Engine.Instance.Settings))
      {
        database.CreateRights();
        MessageBox.Show("Rights Synchronization", "Synchronization done!");
      }
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
      // The only place the bound settings are saved; closing the window any other way leaves edits
      // unsaved.
      Engine.Instance.SaveSettings();
      this.Close();
    }

    /// <summary>
    /// Ensures an account named Admin with password Admin: inserts it with the System.Administrator
    /// right when missing, otherwise only resets its password and leaves its rights as they are.
    /// </summary>
    private void btnCreateAdmin_Click(object sender, EventArgs e)
    {
      using(Database database = new Database(Engine.Instance.Settings))
      {
        // Count is used because the user may not exist; the else branch then uses Single, which
        // throws if several users share the name.
        if(database.Users.Count(user => user.Username == "Admin") == 0)
        {
          User admin = new User();
          admin.Username = "Admin";
          // The password is stored as its hash from HashHelper, not as plain text.
          admin.Password = HashHelper.GetSHA1Hash("Admin");

          // Single throws unless exactly one right has this name, so rights must already exist
          // from Synchronize Rights or database creation.
          Right right = database.Rights.Single(i => i.Name == "System.Administrator");
          // The link row references both objects, and one SubmitChanges inserts the user and its
          // right assignment together.
          UserRight rightUser = new UserRight();
          rightUser.Right = right;
          rightUser.User = admin;

          database.Users.InsertOnSubmit(admin);
          database.UserRights.InsertOnSubmit(rightUser);
          database.SubmitChanges();

          MessageBox.Show("Admin created with following logindata:\n\nUsername:\tAdmin\nPassword:\t\tAdmin", "Admin-Account");
        }
        else
        {
          User admin = database.Users.Single(use => use.Username == "Admin");
          admin.Password = HashHelper.GetSHA1Hash("Admin");
          database.SubmitChanges();

          MessageBox.Show("Admin already exist, password reseted to:\n\nUsername:\tAdmin\nPassword:\t\tAdmin", "Admin-Account");
        }
      }
    }

    /// <summary>
    /// Lets the user pick a folder, then writes one .backup file per table there on the progress
    /// form's worker; cancelling the folder dialog does nothing.
    /// </summary>
    private void btnBackup_Click(object sender, EventArgs e)
    {
      if(folderBrowserDialog1.ShowDialog() != DialogResult.OK)
        return;

      proForm = new ProgressForm("Database backup");
      // DoBackup reads this path back from e.Argument as the target folder.
      proForm.WorkerArguments = folderBrowserDialog1.SelectedPath;
      proForm.Worker.DoWork += new DoWorkEventHandler(this.DoBackup);
      proForm.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DoBackup_Completed);
      proForm.ShowDialog();
    }

    private void DoBackup_Completed(object sender, RunWorkerCompletedEventArgs e)
    {
      // e.Result is always a bool because DoBackup sets it on both the success and the error path.
      if((bool)e.Result)
        MessageBox.Show("Backup successfull created!", "Database backup");

      GetVersions();
    }

    /// <summary>
    /// Copies each table to a list and hands it to DatabaseBackup.BackupTable, which writes it to
    /// folder\Table.backup. Progress is reported before each table, so 100 appears while
    /// SystemSettings, the eleventh table, is still being written.
    /// </summary>
    private void DoBackup(object sender, DoWorkEventArgs e)
    {
      try
      {
        using(Database database = new Database(Engine.Instance.Settings))
        {
          proForm.Worker.ReportProgress(1, "[Saving] Customers");
          DatabaseBackup.BackupTable(database.Customers.ToList(), (e.Argument as string) + "\\Customers.backup");
          proForm.Worker.ReportProgress(10, "[Saving] Invoices");
          DatabaseBackup.BackupTable(database.Invoices.ToList(), (e.Argument as string) + "\\Invoices.backup");
          proForm.Worker.ReportProgress(20, "[Saving] Invoice Times");
          DatabaseBackup.BackupTable(database.InvoiceTimes.ToList(), (e.Argument as string) + "\\InvoiceTimes.backup");
          proForm.Worker.ReportProgress(30, "[Saving] Projects");
          DatabaseBackup.BackupTable(database.Projects.ToList(), (e.Argument as string) + "\\Projects.backup");
          proForm.Worker.ReportProgress(40, "[Saving] Rights");
          DatabaseBackup.BackupTable(database.Rights.ToList(), (e.Argument as string) + "\\Rights.backup");
          proForm.Worker.ReportProgress(50, "[Saving] Tasks");
          DatabaseBackup.BackupTable(database.Tasks.ToList(), (e.Argument as string) + "\\Tasks.backup");
          proForm.Worker.ReportProgress(60, "[Saving] Times");
          DatabaseBackup.BackupTable(database.Times.ToList(), (e.Argument as string) + "\\Times.backup");
          proForm.Worker.ReportProgress(70, "[Saving] Users");
          DatabaseBackup.BackupTable(database.Users.ToList(), (e.Argument as string) + "\\Users.backup");
          proForm.Worker.ReportProgress(80, "[Saving] User in Projects");
          DatabaseBackup.BackupTable(database.UserProjects.ToList(), (e.Argument as string) + "\\UserProjects.backup");
          proForm.Worker.ReportProgress(90, "[Saving] User Rights");
          DatabaseBackup.BackupTable(database.UserRights.ToList(), (e.Argument as string) + "\\UserRights.backup");
          proForm.Worker.ReportProgress(100, "[Saving] System Settings");
          DatabaseBackup.BackupTable(database.SystemSettings.ToList(), (e.Argument as string) + "\\SystemSettings.backup");
        }

        e.Result = true;
      }
      catch(Exception err)
      {
        // A failure stops at the current table; files already written for earlier tables stay in
        // the folder, and the false result suppresses the success message.
        Console.WriteLine(err.ToString());
        MessageBox.Show(err.Message, "Error while creating backup");
        e.Result = false;
      }
    }

    private void btnCreateDatabase_Click(object sender, EventArgs e)
    {
      // Runs DoCreate on the progress form's worker; unlike backup, no folder argument is needed.
      proForm = new ProgressForm("Create or Update Database");
      proForm.Worker.DoWork += new DoWorkEventHandler(DoCreate);
      proForm.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CompleteCreate);
      proForm.ShowDialog();
    }

    private void CompleteCreate(Object sender, RunWorkerCompletedEventArgs e)
    {
      // DoCreate sets no result, so completion only refreshes the version labels.
      GetVersions();
    }

    /// <summary>
    /// Either upgrades an existing database when its stored version string differs from
    /// Engine.Version, or builds a new one with system settings, rights and an Admin account.
    /// </summary>
    private void DoCreate(object sender, DoWorkEventArgs e)
    {
      using(Database database = new Database(Engine.Instance.Settings))
      {
        if(database.DatabaseExists())
        {
          SystemSetting version = SystemSetting.Get("General.Database.Version", database);
          // The comparison is plain string inequality, so any difference, older or newer, leads to
          // the update prompt; e.g. stored 1.0 against application 1.1.
          if(version.GetValue<string>() != Engine.Version)
          {
            // Answering No returns without touching the database; Yes runs UpdateDatabase and then
            // stamps the new version, so the next check reports up to date.
            if(MessageBox.Show("Database needs to be updated!\n\nDo you have an backup of the current database?", "Database-Update", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
              database.UpdateDatabase();
              version.SetValue(Engine.Version);
              database.SubmitChanges();
              MessageBox.Show("Database successfull updated to\nVersion: " + Engine.Version, "Database Update", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
              return;
          }
          else
            MessageBox.Show("Database is up-to-date!", "Database Update", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        else
        {
          // SubmitChanges after each step makes the inserted settings and rights visible to later
          // queries, which the Rights.Single lookup for the Admin account depends on.
          proForm.Worker.ReportProgress(25, "Creating Database");
          database.CreateDatabase();
          database.SubmitChanges();
          proForm.Worker.ReportProgress(50, "[Insert] System Settings");
          database.CreateSystemSettings();
          database.SubmitChanges();
          proForm.Worker.ReportProgress(75, "[Insert] Rights");
          database.CreateRights();
          database.SubmitChanges();

          proForm.Worker.ReportProgress(100, "[Insert] Admin Account");
          // Create Admin User
          User admin = new User();
          admin.Username = "Admin";
          admin.Password = HashHelper.GetSHA1Hash("Admin");

          Right right = database.Rights.Single(i => i.Name == "System.Administrator");
          UserRight rightUser = new UserRight();
          rightUser.Right = right;
          rightUser.User = admin;

          database.Users.InsertOnSubmit(admin);
          database.UserRights.InsertOnSubmit(rightUser);
          database.SubmitChanges();

          MessageBox.Show("Database successfull created!", "Database create", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
      }
    }

    /// <summary>
    /// Shows the application version and the value stored under General.Database.Version; any
    /// exception while opening or reading, for example from an unreachable server, leaves the
    /// database label at Unknown.
    /// </summary>
    private void GetVersions()
    {
      this.lblVersionApp.Text = Engine.Version;

      try
      {
        using(Database database = new Database(Engine.Instance.Settings))
        {
          SystemSetting version = SystemSetting.Get("General.Database.Version", database);
          lblVersionDB.Text = version.GetValue<string>();
        }
      }
      catch
      {
        this.lblVersionDB.Text = "Unknown";
      }
    }

    /// <summary>
    /// Reports one of three states: database missing, version matching, or update needed.
    /// Connection errors show their message, and the labels are refreshed in every case.
    /// </summary>
    private void btnCheckDB_Click(object sender, EventArgs e)
    {
      try
      {
        using(Database database = new Database(Engine.Instance.Settings))
        {
          if(!database.DatabaseExists())
            MessageBox.Show("Database-Server availible but the Database doesn't exist!\nClick on \"Create/Update Database!\"");
          else
          {
            SystemSetting version = SystemSetting.Get("General.Database.Version", database);

            if(version.GetValue<string>() == Engine.Version)
              MessageBox.Show("Database is up-to-date!");
            else
              MessageBox.Show("Database needs to be updated to version " + Engine.Version);
          }
        }
      }
      catch(Exception _err)
      {
        MessageBox.Show(_err.Message, "Database Check Error");
      }
      GetVersions();
    }

    private void linkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        // Opens a connection-string reference page for the selected type; exceptions from
        // Process.Start are swallowed, so a failed launch just has no effect.
        if(Engine.Instance.Settings.Database == EngineSettingsDatabase.SQLCE)
          System.Diagnostics.Process.Start("http://www.connectionstrings.com/sql-server-2005-ce");
        else if(Engine.Instance.Settings.Database == EngineSettingsDatabase.MSSQL)
          System.Diagnostics.Process.Start("http://www.connectionstrings.com/sql-server-2005");
      }
      catch
      {
      }
    }

    /// <summary>
    /// Same flow as backup, but DoImport replaces all table contents with the files in the chosen
    /// folder.
    /// </summary>
    private void btnImportBackup_Click(object sender, EventArgs e)
    {
      if(folderBrowserDialog1.ShowDialog() != DialogResult.OK)
        return;

      proForm = new ProgressForm("Backup Import");
      proForm.Worker.DoWork += new DoWorkEventHandler(this.DoImport);
      proForm.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DoImport_Completed);
      proForm.WorkerArguments = folderBrowserDialog1.SelectedPath;
      proForm.ShowDialog();
    }

    private void DoImport_Completed(object sender, RunWorkerCompletedEventArgs e)
    {
      // As with backup, DoImport sets the result on both paths, so the cast holds.
      if((bool)e.Result)
        MessageBox.Show("Import successfull created!", "Database import");

      GetVersions();
    }

    /// <summary>
    /// Deletes the rows of all eleven tables, then imports each .backup file that DoBackup wrote
    /// into the chosen folder. The import order differs from the backup order: UserRights, whose
    /// rows hold a Right and a User, comes after both Rights and Users.
    /// </summary>
    private void DoImport(object sender, DoWorkEventArgs e)
    {
      try
      {
        using(Database database = new Database(Engine.Instance.Settings))
        {
          // Cleanup and imports share one transaction, so a failed import leaves the data as it was.
          database.Connection.Open();
          database.Transaction = database.Connection.BeginTransaction();
          // The deletes are only queued here; the SubmitChanges after the last one sends them
          // inside the open transaction.
          proForm.Worker.ReportProgress(0, "[Cleanup] Database cleanup");
          database.Customers.DeleteAllOnSubmit(database.Customers);
          database.Invoices.DeleteAllOnSubmit(database.Invoices);
          database.InvoiceTimes.DeleteAllOnSubmit(database.InvoiceTimes);
          database.Projects.DeleteAllOnSubmit(database.Projects);
          database.Rights.DeleteAllOnSubmit(database.Rights);
          database.Tasks.DeleteAllOnSubmit(database.Tasks);
          database.Times.DeleteAllOnSubmit(database.Times);
          database.Users.DeleteAllOnSubmit(database.Users);
          database.UserProjects.DeleteAllOnSubmit(database.UserProjects);
          database.UserRights.DeleteAllOnSubmit(database.UserRights);
          database.SystemSettings.DeleteAllOnSubmit(database.SystemSettings);
          database.SubmitChanges();

          try
          {
            // Each table gets its own try so the rethrown message names the failing table; the
            // original exception is kept as InnerException, and the outer catch shows the combined
            // message.
            proForm.Worker.ReportProgress(1, "[Importing] Rights");
            database.Rights.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<Right>>(e.Argument as string + "\\Rights.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Rights\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(10, "[Importing] Customers");
            database.Customers.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<Customer>>(e.Argument as string + "\\Customers.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Customers\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(20, "[Importing] Users");
            database.Users.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<User>>(e.Argument as string + "\\Users.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Users\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(30, "[Importing] Projects");
            database.Projects.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<Project>>(e.Argument as string + "\\Projects.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Projects\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(40, "[Importing] Invoices");
            database.Invoices.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<Invoice>>(e.Argument as string + "\\Invoices.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Invoices\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(50, "[Importing] Invoice Times");
            database.InvoiceTimes.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<InvoiceTime>>(e.Argument as string + "\\InvoiceTimes.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Invoice Times\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(60, "[Importing] Tasks");
            database.Tasks.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<Task>>(e.Argument as string + "\\Tasks.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Tasks\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(70, "[Importing] Times");
            database.Times.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<Library.Definitions.Time>>(e.Argument as string + "\\Times.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: Times\n\n" + _err.Message, _err);
          }

          try
          {
            proForm.Worker.ReportProgress(80, "[Importing] User in Projects");
            database.UserProjects.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<UserProject>>(e.Argument as string + "\\UserProjects.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: User in Projects\n\n" + _err.Message, _err);
          }
          try
          {
            proForm.Worker.ReportProgress(90, "[Importing] User Rights");
            database.UserRights.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<UserRight>>(e.Argument as string + "\\UserRights.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: User Rights\n\n" + _err.Message, _err);
          }
          try
          {
            proForm.Worker.ReportProgress(100, "[Importing] System Settings");
            database.SystemSettings.InsertAllOnSubmit(DatabaseBackup.ImportTable<List<SystemSetting>>(e.Argument as string + "\\SystemSettings.backup"));
            database.SubmitChanges();
          }
          catch(Exception _err)
          {
            throw new Exception("Error while Importing: System Settings\n\n" + _err.Message, _err);
          }
          // Commit is reached only after every table has imported; any exception before it skips
          // the commit.
          database.Transaction.Commit();
        }

        e.Result = true;
      }
      catch(Exception err)
      {
        // On any failure the error is written to the console and shown, and the false result
        // suppresses the success message.
        Console.WriteLine(err.ToString());
        MessageBox.Show(err.Message, "Error while importing backup");
        e.Result = false;
      }
    }
  }
}
