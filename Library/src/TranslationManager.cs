using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Library.Helper;

namespace Library
{
    /// <summary>
    ///     Die TranslationManager Klasse ist für die Verwaltung aller Sprachübersetzungen zuständig
    /// </summary>
    public class TranslationManager
    {
        #region Eigenschaften
        /// <summary>
        ///     Bekommt alle Sessions. Wird zum Übersetzten benötigt.
        /// 
        ///     Sessions sind Container für Gruppen von Objekten.
        /// </summary>
        public List<TranslationContainer> Sessions
        {
            get { return sessions; }
            set { sessions = value; }
        }

        public List<CultureInfo> SupportedCultures
        {
            get { return supportedCultures; }
            set { supportedCultures = value; }
        }

        public CultureInfo CurrentCulture
        {
            get { return currentCulture; }
            set
            {
                currentCulture = value;
            }
        }
        #endregion

        #region Events
        /// <summary>
        ///     Das TranslationChanged Event wird nachdem die Sprache geladen wird aufgerufen.
        /// </summary>
        public event EventHandler TranslationChanged;
        #endregion

        #region Felder
        private Dictionary<string, string> dic = new Dictionary<string, string>();
        private CultureInfo currentCulture;
        private Dictionary<string, string> dicDefault = new Dictionary<string, string>();
        private string notAvailible = "{%}";
        private List<TranslationBinding> objects = new List<TranslationBinding>();
        private List<TranslationContainer> sessions = new List<TranslationContainer>();
        private string namespaceSeparator = ".";
        private List<string> dirs = new List<string>();
        private List<CultureInfo> supportedCultures = new List<CultureInfo>();
        #endregion

        #region Initialisierung
        /// <summary>
        ///     Container für Translationen
        /// </summary>
        public TranslationManager()
        {
            supportedCultures.Add(new CultureInfo("de"));
            supportedCultures.Add(new CultureInfo("en"));
        }

        /// <summary>
        ///     Fügt ein Übersetzungsverzeichnis hinzu
        /// </summary>
        /// <param name="dir"></param>
        public void AddLanguageFolder(string dir)
        {
            dirs.Add(dir);
        }

        /// <summary>
        ///     Initialisiert den Manager
        /// </summary>
        public void Initialize()
        {
            // Loads the English fallback table first; GetString falls back to it when the active
            // table has no key. Sets currentCulture to English, so a later SetCultureInfo("en")
            // with the same instance returns early and leaves dic empty.
            ReloadFallback(new CultureInfo("en"));
        }

        /// <summary>
        /// Clears and rebuilds only the fallback table, walking each language folder at its top
        /// level and the plugin directory recursively. Also moves currentCulture to the fallback
        /// language.
        /// </summary>
        public void ReloadFallback(CultureInfo fallbackLang)
        {
            dicDefault.Clear();
            this.currentCulture = fallbackLang;
            foreach (var item in dirs)
            {
                LoadTranslationFiles(new DirectoryInfo(item), dicDefault, currentCulture);
            }
            LoadTranslationFiles(new DirectoryInfo(Paths.PluginDirectory), dicDefault, currentCulture);
        }

        /// <summary>
        ///     Setzt die Sprache
        /// </summary>
        /// <param name="info">Eine CultureInfo</param>
        public void SetCultureInfo(CultureInfo info)
        {
            // Reference comparison of CultureInfo. A new instance for the same language still
            // reloads, but passing the very object already current skips the reload and the event.
            if (this.currentCulture == info) return;
            this.currentCulture = info;
            // Clears the table before reloading, so keys missing from the new language fall
            // through to the fallback table instead of keeping the previous language's text.
            dic.Clear();
            foreach (var item in dirs)
            {
                // Language folders are read only at their top level, while the plugin directory
                // below is searched in every subfolder.
                LoadTranslation(info, new DirectoryInfo(item), dic);
            }
            LoadTranslationFiles(new DirectoryInfo(Paths.PluginDirectory), dic, info);
            // Raised only after dic is fully rebuilt, so handlers that call Translate see the new
            // language.
            if (TranslationChanged != null) TranslationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Läd eine einzelne Übersetzungsdatei
        /// </summary>
        /// <param name="file">Dateipfad der XML Datei</param>
        /// <param name="dic">Dictionary in welches die Übersetzungen reinkommen</param>
        private void LoadTranslationFile(string file, IDictionary dic)
        {
            XmlDocument doc = new XmlDocument();
            // No resolver, so the XML file cannot pull in external entities or DTDs.
            doc.XmlResolver = null;
            using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                doc.Load(fs);
                // Starts with an empty namespace, so the root element's name is not put in front
                // of the keys.
                ReadChilds(doc.DocumentElement, "", dic);
            }
            Console.WriteLine("Add Translationfile: " + file);
        }

        private void LoadTranslationFiles(DirectoryInfo dir, IDictionary dic, CultureInfo info)
        {
            // Subfolders are loaded before the folder itself, so when a key appears twice a file
            // in the parent folder overwrites one from a subfolder.
            foreach (var item in dir.GetDirectories())
            {
                LoadTranslationFiles(item, dic, info);
            }
            LoadTranslation(info, dir, dic);
        }
        /// <summary>
        ///     Läd eine definierte Sprachdatei
        /// </summary>
        /// <param name="info">Sprachinformation</param>
        /// <param name="dic">Dictionary in welches die Übersetzungen reinkommen</param>
        private void LoadTranslation(CultureInfo info, DirectoryInfo dir, IDictionary dic)
        {
            // Tries the full culture name first (for example "de-DE.xml") and only then the
            // two-letter file ("de.xml"). At most one file per folder is loaded.
            if (File.Exists(dir.FullName + "/" + info.Name + ".xml"))
            {
                LoadTranslationFile(dir.FullName + "/" + info.Name + ".xml", dic);
                return;
            }
            if (File.Exists(dir.FullName + "/" + info.TwoLetterISOLanguageName + ".xml"))
            {
                LoadTranslationFile(dir.FullName + "/" + info.TwoLetterISOLanguageName + ".xml", dic);
                return;
            }
        }
        #endregion

        #region Methoden
        /// <summary>
        ///     Fügt eine Übersetzung hinzu
        /// </summary>
        /// <param name="key">Key der Übersetzung</param>
        /// <param name="value">Übersetzung</param>
        /// <returns>Gibt false zurück falls die übersetzung bereits existiert</returns>
        public bool Add(string key, string value)
        {
            // Writes only to the active table. A later SetCultureInfo clears these entries.
            // Keys are stored in lower case, as ReadChilds stores them.
            key = key.ToLower();
            if (dic.ContainsKey(key)) return false;
            dic.Add(key, value);
            return true;
        }

        /// <summary>
        ///     Fügt eine Übersetzung hinzu, überschreibt diese falls sie bereits vorhanden ist.
        /// </summary>
        /// <param name="key">Key der Übersetzung</param>
        /// <param name="value">Übersetzung</param>
        public void Update(string key, string value)
        {
            key = key.ToLower();
            if (!dic.ContainsKey(key))
            {
                dic.Add(key, value);
                return;
            }
            dic[key] = value;
        }

        /// <summary>
        ///     Prüft ob eine Übersetzung existiert
        /// </summary>
        /// <param name="Key">Key der Übersetzung</param>
        /// <returns>Gibt true zurück falls die Übersetzung vorhanden ist</returns>
        public bool Exists(string Key)
        {
            return dic.ContainsKey(Key.ToLower());
        }

        /// <summary>
        ///     Gibt die Übersetztung für einen Key zurück
        /// </summary>
        /// <param name="namespacekey">Namespace mit Key Bsp: "MyClass.MyMethod.MyKey"</param>
        /// <returns>Die Übersetzung</returns>
        public string GetString(string namespacekey)
        {
            // Keys are stored in lower case by ReadChilds, Add and Update, so the lookup lowercases
            // them too.
            if (dic.ContainsKey(namespacekey.ToLower()))
                return dic[namespacekey.ToLower()].Replace("\\n", Environment.NewLine);
            else if (dicDefault.ContainsKey(namespacekey.ToLower()))
            {
                // Reads a system setting on every fallback hit, so Engine.Instance must be
                // initialised before any untranslated key is looked up.
                if (Engine.Instance.GetSystemSetting("General.Translation.ShowMissingTranslations").GetValue<bool>())
                    return "[" + dicDefault[namespacekey.ToLower()].Replace("\\n", Environment.NewLine)+ "]";
                else
                    return dicDefault[namespacekey.ToLower()].Replace("\\n", Environment.NewLine);
            }
            // The key is put in place of % in "{%}", so a missing "Main.Title" is shown as
            // "{Main.Title}".
            return notAvailible.Replace("%", namespacekey);
        }

        /// <summary>
        ///     Gibt die Übersetztung für einen Key / NameSpace zurück
        /// </summary>
        /// <param name="Namespace">Namespace</param>
        /// <param name="key">Key</param>
        /// <returns>Die Übersetzung</returns>
        public string GetString(string Namespace, string key)
        {
            return GetString(Namespace + namespaceSeparator + key);
        }

        /// <summary>
        ///     Parst die Übersetzung erstzt die Keys in der Übersetzung mit der angegeben Value
        /// </summary>
        /// <param name="key">Übersetzungs Key</param>
        /// <param name="replace">Das zu ersetzende</param>
        /// <returns>Gibt die geparste Übersetzung zurück</returns>
        public string ParseString(string key, Dictionary<string, string> replace)
        {
            string value = GetString(key);
            foreach (string item in replace.Keys)
            {
                // Replacements are made one after another in dictionary order, so a replacement
                // value that contains another placeholder may itself be replaced.
                value = value.Replace(item, replace[item]);
            }
            return value;
        }

        /// <summary>
        /// Walks the tree depth first and builds the key from element names. For example
        /// &lt;Translation&gt;&lt;Main&gt;&lt;String
        /// Key="Title"/&gt;&lt;/Main&gt;&lt;/Translation&gt; gives "main.title".
        /// </summary>
        private void ReadChilds(XmlNode node, string Namespace, IDictionary dic)
        {
            foreach (XmlNode no in node.ChildNodes)
            {
                // Elements named "Translation" and the root level add no namespace part.
                if (Namespace == "Translation" || Namespace == "")
                {
                    ReadChilds(no, node.Name, dic);
                }
                else
                {
                    ReadChilds(no, Namespace + namespaceSeparator + node.Name, dic);
                }

            }
            // Every element named String is read as an entry, at any depth. It must have a Key
            // attribute or Key.Value throws.
            if (node.Name == "String")
            {
                string value = "";
                XmlNode Key = node.Attributes["Key"];
                XmlNode ValueAt = node.Attributes["Value"];
                // The Value attribute takes precedence. Without it the trimmed inner text is used.
                if (ValueAt == null) value = node.InnerText.Trim();
                else value = ValueAt.Value;
                string key = Namespace + namespaceSeparator + Key.Value;
                // A later duplicate key overwrites the earlier one, so the last file or element
                // read wins.
                if (!dic.Contains(key.ToLower()))
                {
                    dic.Add(key.ToLower(), value);
                }
                else
                {
                    dic[key.ToLower()] = value;
                }
            }

        }

        /// <summary>
        ///     Übersetzt einen NameSpace
        /// </summary>
        /// <param name="Namespace"></param>
        public void Translate(string Namespace)
        {
            foreach (TranslationBinding item in objects)
            {
                // An empty namespace matches all bindings. Otherwise the namespace is compared
                // without regard to case.
                if (Namespace != "" && item.Namespace.ToLower() != Namespace.ToLower()) continue;
                try
                {
                    Type t = item.TargetObject.GetType();
                    PropertyInfo pi = t.GetProperty(item.PropertyName);
                    pi.SetValue(item.TargetObject, this.GetString(item.Namespace, item.Key), null);
                }
                catch
                {
                    Console.WriteLine("Can't translate: " + item.Key);
                }
            }


        }

        /// <summary>
        ///     Übersetzt eine Liste von TranslationBindings
        /// </summary>
        /// <param name="bindings">Die Bindings</param>
        public void Translate(List<TranslationBinding> bindings)
        {
            foreach (TranslationBinding item in bindings)
            {
                try
                {
                    Type t = item.TargetObject.GetType();
                    PropertyInfo pi = t.GetProperty(item.PropertyName);
                    pi.SetValue(item.TargetObject, this.GetString(item.Namespace, item.Key), null);
                }
                catch
                {
                    Console.WriteLine("Can't translate: " + item.Key);
                }
            }
        }

        /// <summary>
        ///     Überstetzt einen Key für die Bindung
        /// </summary>
        /// <param name="target">Die zu übersetzende Bindung</param>
        public void Translate(TranslationBinding target)
        {
            try
            {
                Type t = target.TargetObject.GetType();
                PropertyInfo pi = t.GetProperty(target.PropertyName);
                pi.SetValue(target.TargetObject, this.GetString(target.Namespace, target.Key), null);
            }
            catch
            {
                Console.WriteLine("Can't translate: " + target.Key);
            }
        }

        /// <summary>
        ///     Überstetzt eine Session
        /// </summary>
        /// <param name="session">Der zu übersetzende Container</param>
        public void Translate(TranslationContainer session)
        {
            foreach (TranslationBinding item in session.Bindings)
            {
                Translate(item);
            }
        }

        /// <summary>
        ///     Führt ein Übersetzung für alle Namespaces aus
        /// </summary>
        public void Translate()
        {
            Translate("");
        }
        #endregion
    }
}
