/*
 * Two enums: time states, and the database choice between SQLCE and MSSQL.
 */
namespace Library.Definitions
{
    public enum TimeStatus
    {
        Open,
        Closed,
        Invalid
    }

    public enum EngineSettingsDatabase
    {
        SQLCE,
        MSSQL
    }
}
