using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace zalreRex.ComponentLibrary.Extensions {
    /// <summary>
    /// Finds types in assemblies that implement or directly derive from TPlugin and instantiates
    /// them.
    /// </summary>
    public class PluginManager<TPlugin> {

        public delegate void PluginLoadedEventHandler(TPlugin plugin);
        public delegate Boolean PluginLoadingEventHandler(TPlugin plugin);

        public event PluginLoadedEventHandler PluginLoaded;
        public event PluginLoadingEventHandler PluginLoading;

        List<TPlugin> plugins = new List<TPlugin>();
        Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

        private TextWriter _writer;

        #region .ctor
        public PluginManager()
            : base() {
            // The resolve handler is registered once per instance and never removed, so every
            // manager created stays subscribed.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        #endregion

        /// <summary>
        /// Resolves dependencies by scanning the folder of this library and all subfolders for a
        /// DLL with a matching full name.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            if (Out != null) {
                Out.WriteLine("[PluginManager] AssemblyResolve: " + args.Name);
                Out.WriteLine("[PluginManager] Path: " + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            }

            DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            return GetAssembly(dir, args.Name);
        }

        private Assembly GetAssembly(DirectoryInfo dir, string name) {
            foreach (FileInfo file in dir.GetFiles("*.dll")) {
                // Every DLL scanned is loaded into the domain, even those that do not match; a
                // native DLL is passed over.
                Assembly ass;
                try {
                    ass = Assembly.LoadFile(file.FullName);
                } catch (BadImageFormatException) {
                    continue;
                }
                if (ass.FullName == name) return ass;
            }
            foreach (DirectoryInfo SubDir in dir.GetDirectories()) {
                Assembly ass = GetAssembly(SubDir, name);
                // Returns the first match found depth first; null lets the runtime report the load
                // failure.
                if (ass != null && ass.FullName == name) return ass;
            }
            return null;
        }

        #region Public properties

        public List<TPlugin> Plugins {
            get { return this.plugins; }
            set { this.plugins = value; }
        }

        public TextWriter Out {
            get { return this._writer; }
            set { this._writer = value; }
        }

        #endregion

        #region PluginLoader
        /// <summary>
        ///			Hier wird das Verzeichnis mit den plugins und ein Bool ob rekursiv gesucht wird übergeben.
        ///			Was passiert is hier: es wird im im Ordner und in den UNterordner nach Plugins gesucht.
        /// </summary>
        /// <param name="dir">Das Verzeichnis, in dem gesucht werden soll</param>
        /// <param name="recursiv">rekursive Suche</param>
        public void LoadPlugins(string dir, Boolean recursiv, string searchPattern) {
            if (Out != null) Out.WriteLine("[PluginManager] Load Plugins from Directory");

            // Subdirectories are handled before the files of the current directory, so nested
            // plugins load first.
            if (recursiv) {
                //Unterverzeichnisse durchsuchen
                foreach (string SubFileName in Directory.GetDirectories(dir)) {
                    if (Out != null) Out.WriteLine("[PluginManager] Load Plugins from SubDirectory: " + SubFileName);
                    LoadPlugins(SubFileName, true, searchPattern);
                }
            }

            //Im Verzeichnis suchen
            foreach (string FileName in Directory.GetFiles(dir, searchPattern)) {
                LoadPlugin(FileName);
            }
        }

        public void LoadPlugins(string dir, Boolean recursiv) {
            LoadPlugins(dir, recursiv, "*.dll");
        }

        public List<TPlugin> LoadPlugin(string Filename) {
            return LoadPlugins(Assembly.LoadFile(Filename));
        }

        public List<TPlugin> LoadPlugins(Assembly dll) {
            //Assembly in den assemblyCache schieben
            if (!assemblies.ContainsKey(dll.FullName)) assemblies.Add(dll.FullName, dll);

            List<TPlugin> result = CreateInstance(dll);

            // Without a PluginLoading handler every found plugin is accepted.
            if (PluginLoading == null) {
                foreach (TPlugin plugin in result) {
                    plugins.Add(plugin);
                    if (PluginLoaded != null) PluginLoaded.Invoke(plugin);

                    //Referenzen des Assemblis auch laden
                    foreach (AssemblyName AssName in dll.GetReferencedAssemblies()) {
                        if (Out != null) Out.WriteLine("[PluginManager] Load Referenced Assembly: " + AssName.FullName);
                        // Referenced assemblies are loaded once per accepted plugin, so an
                        // assembly with several plugins loads them repeatedly.
                        AppDomain.CurrentDomain.Load(AssName);
                    }
                }
            } else {
                foreach (TPlugin plugin in result) {
                    // The handler's return value decides whether the plugin is kept and
                    // PluginLoaded raised.
                    if (PluginLoading.Invoke(plugin)) {
                        plugins.Add(plugin);
                        if (PluginLoaded != null) PluginLoaded.Invoke(plugin);

                        //Referenzen des Assemblis auch laden
                        foreach (AssemblyName AssName in dll.GetReferencedAssemblies()) {
                            if (Out != null) Out.WriteLine("[PluginManager] Load Referenced Assembly: " + AssName.FullName);
                            AppDomain.CurrentDomain.Load(AssName);
                        }
                    }
                }
            }

            // Returns all created instances, including those the PluginLoading handler rejected.
            return result;
        }

        #endregion

        #region CreateInstance

        /// <summary>
        ///			Dadurch, das der Control-Contructor immer aufgerufen wird und diese Tests immer ablaufen,
        ///			reicht es auch zu testen, ob es vom gewünschten Basistype ableitet, falls es nicht von
        ///			dieser schnittstelle abgeleitet wurde, entweder neu initialisieren um das Control zu bekommen,
        ///			dann sollte es doch aber Missbuildet sein. 
        /// </summary>
        /// <remarks>
        ///			Unschön hier, das ich zwei mal den true klat machen muss. 
        /// </remarks>
        private List<TPlugin> CreateInstance(Assembly dll) {
            List<TPlugin> plugins = new List<TPlugin>();
            foreach (Type type in dll.GetTypes()) {
                if (Out != null) Out.WriteLine("[PluginManager] Type: " + type.FullName);
                // Abstract classes and interfaces cannot be created.
                if (type.IsAbstract) continue;

                // Only an exact interface match counts; a type implementing TPlugin through a
                // derived interface is still found, since GetInterfaces lists inherited ones.
                foreach (Type iFace in type.GetInterfaces()) {
                    if (iFace == typeof(TPlugin)) {
                        // Creation ignores case and needs a public parameterless constructor.
                        TPlugin newPlugin = (TPlugin)dll.CreateInstance(type.FullName, true);

                        if (Out != null) Out.WriteLine("[PluginManager] Found Plugin via interface: " + newPlugin.GetType().FullName);
                        plugins.Add(newPlugin);
                    }
                }
                // Only the direct base type is checked, so deeper subclasses are missed, and a
                // type matching both tests is instantiated twice.
                if (type.BaseType == typeof(TPlugin)) {
                    TPlugin newPlugin = (TPlugin)dll.CreateInstance(type.FullName, true);

                    if (Out != null) Out.WriteLine("[PluginManager] Found Plugin via class: " + newPlugin.GetType().FullName);
                    plugins.Add(newPlugin);
                }
            }

            return plugins;
        }
        #endregion
    }
}
