/*
 * Maps a user row of the Users table with its rights, tasks, projects and settings, and keeps
 * static state for whoever is logged in. Setting Current writes the previous user's cached
 * settings back to the database and raises CurrentUserChanging, then switches CurrentUserID, loads
 * the new user's settings into UserSettingsCached and raises CurrentUserChanged. Between those
 * switches, setting reads and writes touch only the cache, keyed by the lower-cased key. HasRight
 * checks the current user's rights directly in the database.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Xml.Serialization;

#endregion

namespace Library.Definitions
{
    [Table(Name="Users")]
    public class User
    {
        #region Private

        /// <summary>
        /// Saves the cached user settings of the current user to the db
        /// </summary>
        private static void OnCurrentUserChanging()
        {
            // With no user logged in, the cache is neither saved nor cleared, so its entries carry
            // over to the next user.
            if (CurrentUserID != Guid.Empty)
            {
                using (Library.Database db = new Library.Database())
                {
                    foreach (Library.Definitions.UserSetting us in UserSettingsCached.Values)
                    {
                        // A setting whose ID is still empty has not been stored yet, so it gets a
                        // new key and is inserted.
                        if (us.ID == Guid.Empty)
                        {
                            us.ID = Guid.NewGuid();
                            db.UserSettings.InsertOnSubmit(us);
                        }
                        else
                        {
                            // A stored setting is copied field by field onto the row this context
                            // loads, because the cached object came from another Database; Single
                            // throws if that row no longer exists.
                            Library.Definitions.UserSetting usr = db.UserSettings.Single(u => u.ID == us.ID);
                            usr.Type = us.Type;
                            usr.Value = us.Value;
                        }
                    }
                    db.SubmitChanges();
                    // The cache is cleared only after SubmitChanges returns, so it stays intact if
                    // the submit throws.
                    UserSettingsCached.Clear();
                }
            }

            // Handlers get the outgoing user's ID as sender, because CurrentUserID has not been
            // switched yet.
            if (CurrentUserChanging != null)
                CurrentUserChanging.Invoke(CurrentUserID, EventArgs.Empty);
        }

        /// <summary>
        /// Opens all user settings of the curren user from the db
        /// </summary>
        private static void OnCurrentUserChanged()
        {
            if (CurrentUserID != Guid.Empty)
            {
                // Keys are lower-cased, so any casing of a key finds the same entry.
                foreach (Library.Definitions.UserSetting us in new Library.Database().UserSettings.Where(u => u.UserID == CurrentUserID))
                {
                    // A setting cached while nobody was logged in gives way to the stored one.
                    UserSettingsCached[us.Key.ToLower()] = us;
                }
            }

            // Handlers get the incoming user's ID as sender.
            if (CurrentUserChanged != null)
                CurrentUserChanged.Invoke(CurrentUserID, EventArgs.Empty);
        }

        /// <summary>
        /// Backing stores named by the associations below; unlike Customer's project set, these are
        /// created without attach or detach callbacks.
        /// </summary>
        private EntitySet<UserRight> userRights;
        private EntitySet<Task> tasks;
        private EntitySet<UserProject> userprojects;
        private EntitySet<UserSetting> usersettings;

        #endregion
	    #region Public

	    public User()
        {
            ID = Guid.NewGuid();
            Username = "";
            Name = "";
            Surname = "";
            Password = "";
            Active = true;
            Note = "";
            userRights = new EntitySet<UserRight>();
            tasks = new EntitySet<Task>();
            userprojects = new EntitySet<UserProject>();
            usersettings = new EntitySet<UserSetting>();

            // The settings cache is static and shared, and only a User constructor creates it, so
            // a User must have been built before the static setting methods run.
            if (UserSettingsCached == null)
                UserSettingsCached = new Dictionary<string, UserSetting>();
	    }


        #endregion
        #region Properties

        [Column(Name = "ID", DbType = "uniqueidentifier", IsPrimaryKey = true, IsDbGenerated = false, CanBeNull = false), XmlAttribute]
        public Guid ID { get; set; }

        [Column(Name = "Username", DbType = "nvarchar(255)")]
        public string Username { get; set; }

        [Column(Name = "Name", DbType = "nvarchar(255)")]
        public string Name { get; set; }

        [Column(Name = "Surname", DbType = "nvarchar(255)")]
        public string Surname { get; set; }

        [Column(Name = "Password", DbType = "nvarchar(255)")]
        public string Password { get; set; }
        
        [Column(Name = "Active", DbType = "bit")]
        public bool Active { get; set; }

        [Column(Name = "Note", DbType = "ntext", UpdateCheck = UpdateCheck.Never)]
        public string Note { get; set; }
        
        [Association(Storage = "userRights", ThisKey = "ID", OtherKey = "UserID"), XmlIgnore]
        public EntitySet<UserRight> UserRights
        {
            get { return this.userRights; }
            set { this.userRights.Assign(value); }
        }

        [Association(Storage = "tasks", ThisKey = "ID", OtherKey = "UserID"), XmlIgnore]
        public EntitySet<Task> Tasks
        {
            get { return this.tasks; }
            set { this.tasks.Assign(value); }
        }

        [Association(Storage = "userprojects", ThisKey = "ID", OtherKey = "UserID"), XmlIgnore]
        public EntitySet<UserProject> UserProjects 
        {
            get { return this.userprojects; }
            set { this.userprojects.Assign(value); }
        }

        [Association(Storage = "usersettings", ThisKey = "ID", OtherKey = "UserID"), XmlIgnore]
        public EntitySet<UserSetting> UserSettings
        {
            get { return this.usersettings; }
            set { this.usersettings.Assign(value); }
        }

        /// <summary>
        /// ID of the current logged on user
        /// </summary>
        public static Guid CurrentUserID { get; set; }

        /// <summary>
        /// Data of the current logged on user
        /// </summary>
        public static User Current 
        {
            get
            {
                // Each read runs a new query on a new Database and returns a new object; Single
                // throws when no user has CurrentUserID, as when nobody is logged in.
                return new Database().Users.Single(us => us.ID == User.CurrentUserID);
            }
            set
            {
                // Order matters: saving must run while CurrentUserID still names the previous
                // user, and loading only after it names the new one.
                OnCurrentUserChanging();

                // Assigning null logs out by setting the ID to Guid.Empty.
                if (value == null)
                    User.CurrentUserID = Guid.Empty;
                else
                    User.CurrentUserID = value.ID;

                OnCurrentUserChanged();
            }
        }

        /// <summary>
        /// Cache of the current user's settings keyed by lower-cased key; it reaches the database
        /// only when Current changes.
        /// </summary>
        public static Dictionary<string, UserSetting> UserSettingsCached { get; set; }

        #endregion

        #region Methods


        public override string ToString()
        {
            return Name + " " + Surname + " (" + Username + ")";
        }

        #endregion

        #region Static CurrentUser Events

        public static event EventHandler CurrentUserChanged;
        public static event EventHandler CurrentUserChanging;

        #endregion

        #region Static User Rights Management

        /// <summary>
        /// Returns true, if user has the requestet right
        /// if name contains "*", the method returns true, when the user has any right that starts with name
        /// </summary>
        /// <param name="name">May contain "*" character</param>
        /// <returns></returns>
        public static bool HasRight(string name)
        {
            // Every "*" is removed and the rest is matched as a case-insensitive prefix, so
            // "Time.*" matches "Time.Edit" and "*" alone matches any right; a right named exactly
            // "System.Administrator" (with case) grants every request.
            if (name.Contains("*"))
            {
                foreach (UserRight u in new Database().UserRights.Where(u => u.UserID == CurrentUserID))
                {
                    if (u.Right.Name.ToLower().StartsWith(name.ToLower().Replace("*", "")) || u.Right.Name == "System.Administrator")
                        return true;
                }
                return false;
            }
            else
            {
                // Without "*", a right must match the whole name, ignoring case.
                foreach (UserRight u in new Database().UserRights.Where(u => u.UserID == CurrentUserID))
                {
                    if (u.Right.Name.ToLower() == name.ToLower() || u.Right.Name == "System.Administrator")
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region Static User Setting Management

        public static T GetUserSetting<T>(string key)
        {
            object o = null;
            // Returns default(T) when the key is missing or its value is null; otherwise it casts
            // what GetValue<T> returns.
            if (HasUserSetting(key))
            {
                Library.Definitions.UserSetting us = UserSettingsCached[key.ToLower()];
                o = us.GetValue<T>();
            }
            return o == null ? default(T) : (T)o;
        }

        public static T GetUserSetting<T>(string key, T defaultValue)
        {
            if (HasUserSetting(key))
                return GetUserSetting<T>(key);
            else
            {
                // A missing key is added to the cache with defaultValue, so later reads without a
                // default find it.
                SetUserSetting(key, defaultValue);
                return defaultValue;
            }
        }

        public static bool HasUserSetting(string key)
        {
            return UserSettingsCached.ContainsKey(key.ToLower());
        }

        public static void SetUserSetting(string key, object value)
        {
            // Updates the cached entry in place, or adds a new one bound to CurrentUserID that
            // keeps the key's original casing while the dictionary uses the lower-cased form;
            // nothing is stored until Current changes.
            if (HasUserSetting(key))
                UserSettingsCached[key.ToLower()].SetValue(value);
            else
            {
                Library.Definitions.UserSetting us = new Library.Definitions.UserSetting()
                {
                    UserID = CurrentUserID,
                    Key = key
                };
                us.SetValue(value);
                UserSettingsCached.Add(key.ToLower(), us);
            }
        }

        #endregion

        public bool IsTestAccount()
        {
            // Accounts named exactly "Admin", "Manager" or "User" count as test accounts, except
            // in debug mode, where no account does.
            if (Username == "Admin" || Username == "Manager" || Username == "User")
            {
                if (Engine.Instance.DebugMode)
                    return false;

                return true;
            }
            return false;
        }
    }
}
