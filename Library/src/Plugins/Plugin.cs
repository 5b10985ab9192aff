#region Using Directives

using System;

#endregion

namespace Library.Plugins
{
    /// <summary>
    /// Basis Klasse für Plugins
    /// </summary>
    public abstract class Plugin
    {
        #region Public

        /// <summary>
        /// Install and DeInstall do nothing by default. Enable and Disable only set Enabled.
        /// </summary>
        public Plugin()
        {
        }

        #endregion

        #region Properties

        public string Name { get; set; }
        public string Author { get; set; }
        public string Version { get; set; }

        public string Key { get; set; }
        public bool Enabled { get; set; }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Is called when the plugin should be installed
        /// </summary>
        public virtual void Install()
        { }

        /// <summary>
        /// Is called when the plugin should be deinstalled
        /// </summary>
        public virtual void DeInstall()
        { }

        /// <summary>
        /// Is called when the plugin should be enabled
        /// </summary>
        public virtual void Enable() 
        {
            // Overrides must call base.Enable() or set Enabled themselves, or the flag stays
            // false.
            Enabled = true;
        }

        /// <summary>
        /// Is called when the plugin should be disabled
        /// </summary>
        public virtual void Disable()
        {
            // Overrides must call base.Disable() or clear Enabled themselves, or the plugin still
            // reads as enabled.
            Enabled = false;
        }

        #endregion

    }
}
