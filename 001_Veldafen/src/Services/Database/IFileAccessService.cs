/*
 * Declares one lookup that maps a database name to a SQLite file path.
 */
namespace Veldafen.Services.Database
{
    public interface IFileAccessService
    {
        string GetSqlLiteDatabasePath(string databaseName);
    }
}
