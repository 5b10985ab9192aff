/*
 * Holds the engine's database kind, connection string and password; a new instance selects SQL CE
 * with an empty connection string.
 */
#region Using Directives


using System.Data.Linq.Mapping;

#endregion

namespace Library.Definitions
{
    public class EngineSettings
    {
        public EngineSettings()
        {
            Database = EngineSettingsDatabase.SQLCE;
            ConnectionString = "";
            Password = "<database-password>";
        }

        public EngineSettingsDatabase Database { get; set; }
        public string ConnectionString { get; set; }
        public string Password { get; set; }
    }
}
