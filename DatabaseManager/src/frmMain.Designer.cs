namespace DatabaseManager
{
  partial class frmMain
  {
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.linkHelp = new System.Windows.Forms.LinkLabel();
      this.inpConnectionString = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.inpDatabase = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.btnCreateDatabase = new System.Windows.Forms.Button();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.inpDMPassword = new System.Windows.Forms.TextBox();
      this.btnSave = new System.Windows.Forms.Button();
      this.btnCreateAdmin = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.lblVersionApp = new System.Windows.Forms.Label();
      this.lblVersionDB = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.btnCheckDB = new System.Windows.Forms.Button();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.tabPage3 = new System.Windows.Forms.TabPage();
      this.btnRights = new System.Windows.Forms.Button();
      this.btnSystemSettings = new System.Windows.Forms.Button();
      this.tabPage4 = new System.Windows.Forms.TabPage();
      this.btnImportBackup = new System.Windows.Forms.Button();
      this.btnBackup = new System.Windows.Forms.Button();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.groupBox1.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.tabPage3.SuspendLayout();
      this.tabPage4.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.linkHelp);
      this.groupBox1.Controls.Add(this.inpConnectionString);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.inpDatabase);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Location = new System.Drawing.Point(6, 6);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(393, 121);
      this.groupBox1.TabIndex = 0;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Database";
      // 
      // linkHelp
      // 
      this.linkHelp.AutoSize = true;
      this.linkHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      this.linkHelp.Location = new System.Drawing.Point(358, 77);
      this.linkHelp.Name = "linkHelp";
      this.linkHelp.Size = new System.Drawing.Size(29, 13);
      this.linkHelp.TabIndex = 8;
      this.linkHelp.TabStop = true;
      this.linkHelp.Text = "Help";
      this.linkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkHelp_LinkClicked);
      // 
      // inpConnectionString
      // 
      this.inpConnectionString.Location = new System.Drawing.Point(10, 93);
      this.inpConnectionString.Name = "inpConnectionString";
      this.inpConnectionString.Size = new System.Drawing.Size(377, 20);
      this.inpConnectionString.TabIndex = 3;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(7, 74);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(91, 13);
      this.label2.TabIndex = 2;
      this.label2.Text = "ConnectionString:";
      // 
      // inpDatabase
      // 
      this.inpDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.inpDatabase.FormattingEnabled = true;
      this.inpDatabase.Location = new System.Drawing.Point(10, 41);
      this.inpDatabase.Name = "inpDatabase";
      this.inpDatabase.Size = new System.Drawing.Size(377, 21);
      this.inpDatabase.TabIndex = 1;
      this.inpDatabase.SelectedIndexChanged += new System.EventHandler(this.inpDatabase_SelectedIndexChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(7, 25);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(34, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Type:";
      // 
      // btnCreateDatabase
      // 
      this.btnCreateDatabase.Location = new System.Drawing.Point(3, 223);
      this.btnCreateDatabase.Name = "btnCreateDatabase";
      this.btnCreateDatabase.Size = new System.Drawing.Size(398, 28);
      this.btnCreateDatabase.TabIndex = 6;
      this.btnCreateDatabase.Text = "Create/Update Database";
      this.btnCreateDatabase.UseVisualStyleBackColor = true;
      this.btnCreateDatabase.Click += new System.EventHandler(this.btnCreateDatabase_Click);
      // 
      // groupBox3
      // 
      this.groupBox3.Controls.Add(this.inpDMPassword);
      this.groupBox3.Location = new System.Drawing.Point(11, 6);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new System.Drawing.Size(393, 45);
      this.groupBox3.TabIndex = 2;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "DatabaseManager Password:";
      // 
      // inpDMPassword
      // 
      this.inpDMPassword.Location = new System.Drawing.Point(10, 19);
      this.inpDMPassword.Name = "inpDMPassword";
      this.inpDMPassword.Size = new System.Drawing.Size(377, 20);
      this.inpDMPassword.TabIndex = 0;
      // 
      // btnSave
      // 
      this.btnSave.Location = new System.Drawing.Point(322, 301);
      this.btnSave.Name = "btnSave";
      this.btnSave.Size = new System.Drawing.Size(105, 27);
      this.btnSave.TabIndex = 3;
      this.btnSave.Text = "Save and Exit";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // btnCreateAdmin
      // 
      this.btnCreateAdmin.Location = new System.Drawing.Point(107, 141);
      this.btnCreateAdmin.Name = "btnCreateAdmin";
      this.btnCreateAdmin.Size = new System.Drawing.Size(183, 33);
      this.btnCreateAdmin.TabIndex = 4;
      this.btnCreateAdmin.Text = "Create Admin-Account";
      this.btnCreateAdmin.UseVisualStyleBackColor = true;
      this.btnCreateAdmin.Click += new System.EventHandler(this.btnCreateAdmin_Click);
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Controls.Add(this.tabPage3);
      this.tabControl1.Controls.Add(this.tabPage4);
      this.tabControl1.Location = new System.Drawing.Point(12, 12);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(415, 283);
      this.tabControl1.TabIndex = 5;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.lblVersionApp);
      this.tabPage1.Controls.Add(this.lblVersionDB);
      this.tabPage1.Controls.Add(this.label4);
      this.tabPage1.Controls.Add(this.label3);
      this.tabPage1.Controls.Add(this.btnCheckDB);
      this.tabPage1.Controls.Add(this.btnCreateDatabase);
      this.tabPage1.Controls.Add(this.groupBox1);
      this.tabPage1.Location = new System.Drawing.Point(4, 22);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage1.Size = new System.Drawing.Size(407, 257);
      this.tabPage1.TabIndex = 0;
      this.tabPage1.Text = "Database";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // lblVersionApp
      // 
      this.lblVersionApp.AutoSize = true;
      this.lblVersionApp.Location = new System.Drawing.Point(140, 161);
      this.lblVersionApp.Name = "lblVersionApp";
      this.lblVersionApp.Size = new System.Drawing.Size(53, 13);
      this.lblVersionApp.TabIndex = 11;
      this.lblVersionApp.Text = "Unknown";
      // 
      // lblVersionDB
      // 
      this.lblVersionDB.AutoSize = true;
      this.lblVersionDB.Location = new System.Drawing.Point(140, 143);
      this.lblVersionDB.Name = "lblVersionDB";
      this.lblVersionDB.Size = new System.Drawing.Size(53, 13);
      this.lblVersionDB.TabIndex = 10;
      this.lblVersionDB.Text = "Unknown";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(16, 161);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(100, 13);
      this.label4.TabIndex = 9;
      this.label4.Text = "Application Version:";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(16, 143);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(94, 13);
      this.label3.TabIndex = 8;
      this.label3.Text = "Database Version:";
      // 
      // btnCheckDB
      // 
      this.btnCheckDB.Location = new System.Drawing.Point(3, 189);
      this.btnCheckDB.Name = "btnCheckDB";
      this.btnCheckDB.Size = new System.Drawing.Size(398, 28);
      this.btnCheckDB.TabIndex = 7;
      this.btnCheckDB.Text = "Check Database";
      this.btnCheckDB.UseVisualStyleBackColor = true;
      this.btnCheckDB.Click += new System.EventHandler(this.btnCheckDB_Click);
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this.groupBox3);
      this.tabPage2.Location = new System.Drawing.Point(4, 22);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage2.Size = new System.Drawing.Size(407, 257);
      this.tabPage2.TabIndex = 1;
      this.tabPage2.Text = "DatabaseManager";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // tabPage3
      // 
      this.tabPage3.Controls.Add(this.btnRights);
      this.tabPage3.Controls.Add(this.btnCreateAdmin);
      this.tabPage3.Controls.Add(this.btnSystemSettings);
      this.tabPage3.Location = new System.Drawing.Point(4, 22);
      this.tabPage3.Name = "tabPage3";
      this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage3.Size = new System.Drawing.Size(407, 257);
      this.tabPage3.TabIndex = 2;
      this.tabPage3.Text = "Administration";
      this.tabPage3.UseVisualStyleBackColor = true;
      // 
      // btnRights
      // 
      this.btnRights.Location = new System.Drawing.Point(107, 68);
      this.btnRights.Name = "btnRights";
      this.btnRights.Size = new System.Drawing.Size(183, 33);
      this.btnRights.TabIndex = 3;
      this.btnRights.Text = "Synchronize Rights";
      this.btnRights.UseVisualStyleBackColor = true;
      this.btnRights.Click += new System.EventHandler(this.btnRights_Click);
      // 
      // btnSystemSettings
      // 
      this.btnSystemSettings.Location = new System.Drawing.Point(107, 29);
      this.btnSystemSettings.Name = "btnSystemSettings";
      this.btnSystemSettings.Size = new System.Drawing.Size(183, 33);
      this.btnSystemSettings.TabIndex = 2;
      this.btnSystemSettings.Text = "Synchronize SystemSettings";
      this.btnSystemSettings.UseVisualStyleBackColor = true;
      this.btnSystemSettings.Click += new System.EventHandler(this.btnSystemSettings_Click);
      // 
      // tabPage4
      // 
      this.tabPage4.Controls.Add(this.btnImportBackup);
      this.tabPage4.Controls.Add(this.btnBackup);
      this.tabPage4.Location = new System.Drawing.Point(4, 22);
      this.tabPage4.Name = "tabPage4";
      this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage4.Size = new System.Drawing.Size(407, 257);
      this.tabPage4.TabIndex = 3;
      this.tabPage4.Text = "Backups";
      this.tabPage4.UseVisualStyleBackColor = true;
      // 
      // btnImportBackup
      // 
      this.btnImportBackup.Location = new System.Drawing.Point(112, 112);
      this.btnImportBackup.Name = "btnImportBackup";
      this.btnImportBackup.Size = new System.Drawing.Size(183, 33);
      this.btnImportBackup.TabIndex = 4;
      this.btnImportBackup.Text = "Import Backup";
      this.btnImportBackup.UseVisualStyleBackColor = true;
      this.btnImportBackup.Click += new System.EventHandler(this.btnImportBackup_Click);
      // 
      // btnBackup
      // 
      this.btnBackup.Location = new System.Drawing.Point(109, 27);
      this.btnBackup.Name = "btnBackup";
      this.btnBackup.Size = new System.Drawing.Size(183, 33);
      this.btnBackup.TabIndex = 3;
      this.btnBackup.Text = "Create Backup";
      this.btnBackup.UseVisualStyleBackColor = true;
      this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
      // 
      // folderBrowserDialog1
      // 
      this.folderBrowserDialog1.Description = "Backup folder";
      // 
      // frmMain
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(438, 340);
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this.btnSave);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmMain";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "TimeCollect | DatabaseManager";
      this.Load += new System.EventHandler(this.frmMain_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox3.ResumeLayout(false);
      this.groupBox3.PerformLayout();
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage1.PerformLayout();
      this.tabPage2.ResumeLayout(false);
      this.tabPage3.ResumeLayout(false);
      this.tabPage4.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.TextBox inpConnectionString;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox inpDatabase;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.TextBox inpDMPassword;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.Button btnCreateAdmin;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.TabPage tabPage3;
    private System.Windows.Forms.Button btnRights;
    private System.Windows.Forms.Button btnSystemSettings;
    private System.Windows.Forms.TabPage tabPage4;
    private System.Windows.Forms.Button btnBackup;
    private System.Windows.Forms.Button btnCreateDatabase;
    private System.Windows.Forms.Button btnCheckDB;
    private System.Windows.Forms.LinkLabel linkHelp;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
    private System.Windows.Forms.Button btnImportBackup;
    private System.Windows.Forms.Label lblVersionApp;
    private System.Windows.Forms.Label lblVersionDB;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
  }
}
