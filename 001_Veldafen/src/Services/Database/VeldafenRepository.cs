/*
 * Stores discovered controllers and per-controller checksums in the local SQLite database through
 * the connection wrapper. Construction blocks until both tables exist, so every later call can
 * rely on them. The controller methods catch their errors and fall back to a sentinel value, to
 * null or to an analytics report. The checksum methods reject null arguments with
 * ArgumentException and let database errors reach the caller. The shown methods only add checksum
 * rows or delete them by site and type or by site; none updates a checksum row in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Services.Aws.Lambdas.GetFeatureFlags;
using Veldafen.Services.WrappedServices.Interfaces;
using SQLite;
using Veldafen.Models.Controller;
using Veldafen.Models.Controller.Data;
using Veldafen.Services.Constants;

namespace Veldafen.Services.Database
{
    public class VeldafenRepository : IVeldafenRepository
    {
        private readonly ISQLiteAsyncConnectionWrapper _sqliteAsyncConnection;
        private readonly IGetFeatureFlags _getFeatureFlags;
        private readonly ITaskWrapper _taskWrapper;

        public VeldafenRepository(ISQLiteAsyncConnectionWrapper sqliteAsyncConnection, ITaskWrapper taskWrapper, IGetFeatureFlags getFeatureFlags)
        {
            _sqliteAsyncConnection = sqliteAsyncConnection;
            _getFeatureFlags = getFeatureFlags;
            _taskWrapper = taskWrapper;
            CreateTablesSynchronously();
        }

        /// <summary>
        /// Wait blocks the calling thread inside the constructor, so a failure here surfaces from
        /// the constructor wrapped in an AggregateException.
        /// </summary>
        private void CreateTablesSynchronously()
        {
            _sqliteAsyncConnection.CreateTableAsync<VeldafenController>().Wait();
            _sqliteAsyncConnection.CreateTableAsync<VeldafenControllerChecksums>().Wait();
        }

        public async Task<int> SaveVeldafenControllerToDatabase(VeldafenController controllerToSave)
        {

            // The -1 result tells a null argument apart from the 0 that an unsaved controller
            // carries.
            if (controllerToSave == null)
                return -1;

            // If the table read fails it yields null, and the lookup then throws. The catch below
            // leaves the controller unsaved, so its current ID is returned.
            try {
                // Reuse the local controller ID of a stored controller with the same IP address
                var existingControllerWithSameIpAddress = (await GetAllControllersFromDatabase()).FirstOrDefault(c => c.IpAddress == controllerToSave.IpAddress);
                if (existingControllerWithSameIpAddress != null)
                    controllerToSave.LocalControllerId = existingControllerWithSameIpAddress.LocalControllerId;

                // An ID of 0 means the controller has never been stored, so it is inserted (the
                // insert sets the new ID on it); otherwise the row is updated.
                if (controllerToSave.LocalControllerId == 0)
                    await _sqliteAsyncConnection.InsertAsync(controllerToSave);
                else
                    await _sqliteAsyncConnection.UpdateAsync(controllerToSave);

            } 
            catch (Exception) {
            }

            // Example: a new controller at an unknown address is inserted and its fresh ID
            // returned. A later save of another object with the same address takes over that
            // stored ID and updates the same row.
            return controllerToSave.LocalControllerId;
        }

        public async Task DeleteControllerFromDatabaseAsync(VeldafenController controllerToDelete)
        {
            if (controllerToDelete == null)
                return;

            try
            {
                // sqlite-net deletes the row whose primary key matches the object's, so the other
                // fields need not match.
                await _sqliteAsyncConnection.DeleteAsync(controllerToDelete);
            }

            catch (Exception exception)
            {

                // Errors are reported to analytics and not rethrown, so callers can't tell a
                // failed delete from a successful one.
                Utilities.PublishExceptionToAnalytics(exception);
            }
        }

        public async Task<IList<VeldafenController>> GetAllControllersFromDatabase()
        {
            IList<VeldafenController> controllerList = null;

            try
            {
                controllerList = await _sqliteAsyncConnection.Table<VeldafenController>();
            }

            catch (Exception)
            {
            }

            // A failed read returns null rather than an empty list, so callers must check for null
            // before using the result.
            return controllerList;
        }

        public async Task SaveVeldafenControllerChecksumsToDatabase(string siteGuid, string controllerName, 
            string checksumType, ushort checksum)
        {
            // Only null is rejected; empty strings pass and are stored as given.
            if (siteGuid == null)
                throw new ArgumentException("SaveVeldafenControllerChecksumsToDatabase: Site Guid was null");

            if (controllerName == null)
                throw new ArgumentException("SaveVeldafenControllerChecksumsToDatabase: Controller Name was null");

            if (checksumType == null)
                throw new ArgumentException("SaveVeldafenControllerChecksumsToDatabase: Checksum Type was null");

            var veldafenControllerChecksums = new VeldafenControllerChecksums
            {
                SiteGuid = siteGuid,
                ControllerName = controllerName,
                ChecksumType = checksumType,
                Checksum = checksum
            };

            // Each call inserts a new row, so saving the same site, controller and type twice
            // leaves two rows. The delete methods below are the only shown way to clear old ones.
            await _sqliteAsyncConnection.InsertAsync(veldafenControllerChecksums);
        }

        public async Task<List<VeldafenControllerChecksums>> GetAllVeldafenControllerChecksumsForAControllerFromDatabase(string siteGuid, string 
            controllerName)
        {
            if (siteGuid == null)
                throw new ArgumentException("GetAllVeldafenControllerChecksumsForAControllerFromDatabase: Site Guid was null");

            if (controllerName == null)
                throw new ArgumentException("GetAllVeldafenControllerChecksumsForAControllerFromDatabase: Controller Name was null");

            // The ? placeholders are bound in order from the parameter array, so the values are
            // never spliced into the SQL text.
            var query = $"SELECT * FROM VeldafenControllerChecksums WHERE SiteGuid = ? AND ControllerName = ?";
            var parameters = new object[] {siteGuid, controllerName};

            return await _sqliteAsyncConnection.QueryAsync<VeldafenControllerChecksums>(query, parameters);
        }

        public async Task DeleteAllVeldafenControllerChecksumsForASiteAndChecksumTypeFromDatabase(string siteGuid, string checksumType)
        {
            if (siteGuid == null)
                throw new ArgumentException("DeleteAllVeldafenControllerChecksumsForASiteAndChecksumTypeFromDatabase: Site Guid was null");

            if (checksumType == null)
                throw new ArgumentException("DeleteAllVeldafenControllerChecksumsForASiteAndChecksumTypeFromDatabase: Checksum Type was null");

            // Removes the rows of one checksum type across every controller of the site.
            var query = $"DELETE FROM VeldafenControllerChecksums WHERE SiteGuid = ? AND ChecksumType = ?";
            var parameters = new object[] { siteGuid, checksumType };

            await _sqliteAsyncConnection.ExecuteAsync(query, parameters);
        }

        public async Task DeleteAllVeldafenControllerChecksumsForASiteFromDatabase(string siteGuid)
        {
            if (siteGuid == null)
                throw new ArgumentException("DeleteAllVeldafenControllerChecksumsForASiteFromDatabase: Site Guid was null");

            // Removes every checksum row of the site, whatever its controller or type.
            var query = $"DELETE FROM VeldafenControllerChecksums WHERE SiteGuid = ?";
            var parameters = new object[] { siteGuid };

            await _sqliteAsyncConnection.ExecuteAsync(query, parameters);
        }
    }
}
