/*
 * Gives the rest of the app one SQLite connection, opened at construction on a file path supplied
 * by the file access service. It forwards table creation, whole-table reads, row writes and raw
 * parameterized queries to that connection. Each method returns the sqlite-net result unchanged,
 * except Table, which reads every row into a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using Veldafen.Services.Data;

namespace Veldafen.Services.Database
{
    public class SQLiteAsyncConnectionWrapper : ISQLiteAsyncConnectionWrapper
    {
        private readonly SQLiteAsyncConnection _sqliteConnection;
        private readonly IFileAccessService _fileAccessService;

        public SQLiteAsyncConnectionWrapper(IFileAccessService fileAccessService)
        {
            _fileAccessService = fileAccessService;
            
            var databasePath = _fileAccessService.GetSqlLiteDatabasePath("veldafenDatabase.db3");
            // Storing DateTime values as ticks keeps them as integers in the file, so rows already
            // written depend on this setting staying the same.
            _sqliteConnection = new SQLiteAsyncConnection(databasePath, storeDateTimeAsTicks: true);
        }

        public Task<CreateTableResult> CreateTableAsync<T>(CreateFlags createFlags = CreateFlags.None) where T : new()
        {
            return _sqliteConnection.CreateTableAsync<T>(createFlags);
        }

        public async Task<IList<T>> Table<T>() where T : new()
        {
            // Loads the whole table in one go with no filtering, so any narrowing has to happen on
            // the returned list.
            return await _sqliteConnection.Table<T>().ToListAsync();
        }

        public async Task<int> InsertAsync(object item)
        {
            return await _sqliteConnection.InsertAsync(item);
        }

        public async Task<int> UpdateAsync(object item)
        {
            return await _sqliteConnection.UpdateAsync(item);
        }

        public async Task<int> DeleteAsync(object item)
        {
            return await _sqliteConnection.DeleteAsync(item);
        }

        public async Task<T> FindWithQueryAsync<T>(string query, object[] args) where T : new()
        {
            return await _sqliteConnection.FindWithQueryAsync<T>(query, args);
        }

        public async Task<List<T>> QueryAsync<T>(string query, object[] args) where T : new() {
            return await _sqliteConnection.QueryAsync<T>(query, args);
        }

        public async Task<int> ExecuteAsync(string query, object[] args) {
            return await _sqliteConnection.ExecuteAsync(query, args);
        }
    }
}
