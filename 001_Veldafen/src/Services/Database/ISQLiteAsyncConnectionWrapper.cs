/*
 * Wraps an async SQLite connection behind an interface that exposes insert, update, delete, table
 * creation, whole-table reads and parameterised queries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SQLite;

namespace Veldafen.Services.Database
{
    public interface ISQLiteAsyncConnectionWrapper
    {
        Task<int> InsertAsync(object item);

        Task<int> UpdateAsync(object item);

        Task<int> DeleteAsync(object item);

        Task<CreateTableResult> CreateTableAsync<T>(CreateFlags createFlags = CreateFlags.None) where T: new();

        Task<IList<T>> Table<T>() where T: new();

        /// <summary>
        /// The args array supplies values for the query's placeholders in order.
        /// </summary>
        Task<List<T>> QueryAsync<T>(string query, object[] args) where T: new();

        Task<T> FindWithQueryAsync<T>(string query, object[] args) where T: new ();
        Task<int> ExecuteAsync(string query, object[] args);
    }
}
