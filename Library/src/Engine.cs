/*
 * Holds the application-wide services behind a single instance reached through Engine.Instance:
 * the database worker, the UI, the plugin and translation managers, engine settings read from an
 * XML file, and an in-memory cache of all system settings keyed by lower-cased key. The
 * constructor only builds these objects. Callers then run InitializeSettings, CacheSystemSettings,
 * InitializeTranslations and InitializePlugins; the last two read the cache through
 * GetSystemSetting and get null or throw if it is empty. Each loaded plugin is switched on or off
 * from its "Plugin.<key>.Enabled" setting, which is created the first time the plugin is seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Library.Definitions;
using System.Windows.Forms;
using zalreRex.ComponentLibrary.Extensions;
using Library.Helper;
using Library.Plugins;

namespace Library
{
    public class Engine
    {
		#region properties
    	public DatabaseWorker DBWorker {get; set;}
		public static Engine Instance { get; set;}
        public UI UI { get; set; }
        public bool DebugMode { get; set; }
        public EngineSettings Settings {get; set;}
    	/// <summary>
    	/// Keys are lower-cased so that lookups through GetSystemSetting ignore case; only
    	/// CacheSystemSettings fills this dictionary.
    	/// </summary>
    	private Dictionary<string,SystemSetting> SystemSettingsCached {get; set;}

		public PluginManager<Plugin> PluginManager {get; set;}
		public TranslationManager TranslationManager {get; set;}
		
		public static string Version {
			get { return "1.0.4";}
		}
		#endregion

		public Engine()
        {
			// A second Engine returns at once and leaves all its members null; only the first
			// instance becomes Engine.Instance.
			if( Engine.Instance != null) {
            	return;
            }
            
            Engine.Instance = this;
        	this.DebugMode = false;

            // Initializes the DBWorker
            this.DBWorker = new DatabaseWorker();
            this.SystemSettingsCached = new Dictionary<string,SystemSetting>();
            this.UI = new UI();
            
            // Plugin loader gets initialized and registers itself
            
            this.PluginManager = new PluginManager<Plugin>();
            this.PluginManager.PluginLoaded += new PluginManager<Plugin>.PluginLoadedEventHandler(PluginManager_PluginLoaded);
			
			// Translation manager gets initialized and defaults are
            //setup here
            this.TranslationManager = new TranslationManager();
            this.TranslationManager.AddLanguageFolder(Paths.TranslationDirectory);
            this.TranslationManager.AddLanguageFolder(Paths.PluginDirectory);
            this.TranslationManager.Initialize();
        }
		
		#region Initializing
		/// <summary>
		/// Before anything is initialized - this method must be called!
		/// This will load the engine settings
		/// </summary>
		public void InitializeSettings()
		{
			// load engine settings
			this.LoadSettings();			
		}
		
		public void CacheSystemSettings()
		{
			// Cache the SystemSettings
			this.SystemSettingsCached.Clear();
			using(Database db = new Database()) {
	            foreach (SystemSetting s in db.SystemSettings)
	            {
	            	// Dictionary.Add throws if two stored keys differ only in case. The cached
	            	// objects outlive the disposed context that loaded them, so any changes to
	            	// them must be saved through a new Database.
	            	this.SystemSettingsCached.Add(s.Key.ToLower(),s);
	            }
			}
		}
		
		/// <summary>
		/// Initializes the plugin system of the engine
		/// </summary>
		public void InitializePlugins()
		{
            // load plugins...load in the end! Plugins are sometimes using the Engine
            this.LoadPlugins();
		}
		
		/// <summary>
		/// After the engine have been initialized! - this method must be called to make the defaults work.
		/// </summary>
		public void InitializeTranslations()
		{
			// GetSystemSetting returns null when General.Culture is not cached, and GetValue then
			// throws, so CacheSystemSettings must run first.
			CultureInfo ci = this.GetSystemSetting("General.Culture").GetValue<CultureInfo>();
			this.TranslationManager.SetCultureInfo(ci);
		}
		#endregion

		#region Plugins
		void PluginManager_PluginLoaded(Plugin plugin)
		{
			// This reads only the cache, so the cache must be filled before plugins load.
			SystemSetting s = this.GetSystemSetting("Plugin." + plugin.Key + ".Enabled");
			if (s == null)
			{
				// When a plugin is seen for the first time, its setting is created enabled and
				// locked and inserted directly, and the plugin is installed and then enabled. The
				// new row is not added to the cache.
				s = new SystemSetting();
				s.Key = "Plugin." + plugin.Key + ".Enabled";
				s.SetValue(true);
				s.Locked = true;
				
				using(Database db = new Database()) {
					db.SystemSettings.InsertOnSubmit(s);
					db.SubmitChanges();
				}
				
				plugin.Install();
				plugin.Enable();
			} else {
				if (s.GetValue<bool>() == true) {
					plugin.Enable();
				} else {
					plugin.Disable();
				}
			}
		}

		private void LoadPlugins()
		{
			this.PluginManager.LoadPlugins(Paths.PluginDirectory, true);
		}
		#endregion
		
		#region Event Handlers
		public void Close() 
		{
			// Logout if not done
			User.Current = null;
		}
		#endregion
		
		#region Settings Managment
        public SystemSetting GetSystemSetting(string key)
        {
            if (this.SystemSettingsCached.ContainsKey(key.ToLower()))
            {
            	return this.SystemSettingsCached[key.ToLower()];
            } else {
            	Console.WriteLine("SystemSetting \"" + key + "\" is not availible!");
            	return null;
            }
        }
		
		public SystemSetting GetSystemSetting(string key,Database db)
        {
			// Unlike the cached overload, this returns a row tracked by db, so changes to it are
			// saved by db.SubmitChanges. Single throws when no row or several rows match.
			return db.SystemSettings.Single(i => i.Key.ToLower()==key.ToLower());
        }
		
		public void SaveSettings()
        {
            XmlSerializer dsSerializer = new XmlSerializer(typeof(EngineSettings));
            FileStream dsFilestream = null;
            try
            {
                dsFilestream = new FileStream(Paths.EngineSettingsFile, FileMode.Create);

                // Values are encoded into a fresh EngineSettings so the in-memory Settings keep
                // their plain values; FileMode.Create overwrites any earlier file.
                EngineSettings ds = new EngineSettings ();
				ds.ConnectionString = StringSecurity.base64Encode(Settings.ConnectionString);
            	ds.Password = StringSecurity.base64Encode(Settings.Password);
            	ds.Database = Settings.Database;
            	
                dsSerializer.Serialize(dsFilestream, ds);
            }
            finally
            {
                if (dsFilestream!=null) dsFilestream.Close();
            }
        }

        public void LoadSettings()
        {
            XmlSerializer dsSerializer = new XmlSerializer(typeof(EngineSettings));
            FileStream dsFilestream = null;
            try
            {
            	if(!File.Exists(Paths.EngineSettingsFile)) throw new Exception("Database settings file not found!\nUse the DatabaseManager to create and edit one or contact your administrator.");
            	
            	dsFilestream = new FileStream(Paths.EngineSettingsFile, FileMode.Open);
            	Settings = dsSerializer.Deserialize(dsFilestream) as EngineSettings;
                
                // Reverses the encoding that SaveSettings applied to these two fields; Database is
                // stored unchanged.
                Settings.ConnectionString = StringSecurity.base64Decode(Settings.ConnectionString);
            	Settings.Password = StringSecurity.base64Decode(Settings.Password);
            } finally
            {
            	if(dsFilestream != null) dsFilestream.Close();
            }
        }
        
		#endregion
    }
}
