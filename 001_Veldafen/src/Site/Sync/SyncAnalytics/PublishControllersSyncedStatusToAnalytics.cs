/*
 * Reports to analytics whether the site's controllers hold the same data. Execute counts eligible
 * controllers, fetches every found controller's GetAllChecksums, and decides overall sync by
 * comparing each result's JSON with the first through the local cache service. It then builds a
 * string dictionary of per-category statuses plus the cloud-mode flag and publishes it as a
 * "Controller Sync Status" event. An exception in that path is published under the same event
 * name, carrying only its message, instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services;
using Veldafen.Services.Data;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Data.Controller;
using Veldafen.Site.Sync.CloudControllerCommands.Checksum;
using Veldafen.Site.Sync.Checksums;
using Prism.Events;

namespace Veldafen.Site.Sync.SyncAnalytics
{
    public class PublishControllersSyncedStatusToAnalytics :  IPublishControllersSyncedStatusToAnalytics
    {
        private readonly ILocalSiteSyncCacheService _localSiteSyncCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGetAllChecksumsCommand _getAllChecksumsCommand;
        private readonly IControllerCommAndData _controllerCommAndData;
        private readonly IAuthenticationData _authenticationData;
        /// <summary>
        /// bool.ToString gives "True" and "False"; these are the values stored in every status
        /// entry.
        /// </summary>
        private static readonly string True = true.ToString();
        private static readonly string False = false.ToString();

        public PublishControllersSyncedStatusToAnalytics(
            ILocalSiteSyncCacheService localSiteSyncCacheRepo,
            IEventAggregator eventAggregator,
            IGetAllChecksumsCommand getAllChecksumsCommand,
            IControllerCommAndData controllerCommAndData,
            IAuthenticationData authenticationData)
        {
            _localSiteSyncCacheService = localSiteSyncCacheRepo;
            _eventAggregator = eventAggregator;
            _getAllChecksumsCommand = getAllChecksumsCommand;
            _controllerCommAndData = controllerCommAndData;
            _authenticationData = authenticationData;
        }

        public async Task Execute()
        {
            try
            {
                // Only controllers above the classic Veldafen type are counted; with fewer than two
                // there is nothing to compare and no event is sent.
                var numberOfVeldafenControllers = _controllerCommAndData.ControllersFound.Count(controller => controller.VeldafenControllerType > ControllerType.Veldafen);
                // Example: two found controllers, one of them of type ControllerType.Veldafen,
                // give a count of one, so nothing is fetched or published.
                var twoOrMoreVeldafenControllersAreFound = numberOfVeldafenControllers > 1;

                if (!twoOrMoreVeldafenControllersAreFound) return;

                // Checksums come from all controllers found by the command, not only those counted
                // above.
                var cloudChecksums = await _getAllChecksumsCommand.GetAllCheckSumsFromAllControllersFoundAsync();

                var areControllersInSync = AreControllersInSync(cloudChecksums);
                var dictionary = GetSyncStatusDictionaryFrom(cloudChecksums, areControllersInSync);
                // Added after either status set, so both in-sync and out-of-sync events carry the
                // app's mode.
                dictionary["Is In Cloud Mode"] = _authenticationData.IsVeldafenAppInCloudMode().ToString();

                var analyticsData = new AzureAnalyticsData("Controller Sync Status", dictionary);
                _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);
            }
            catch (Exception e)
            {
                var exceptionMessageDictionary = new Dictionary<string, string>
                {
                    { "Exception Message", e.Message }
                };
                var analyticsData = new AzureAnalyticsData("Controller Sync Status", exceptionMessageDictionary);
                _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);
            }
        }

        private static Dictionary<string, string> GetSyncStatusDictionaryFrom(IReadOnlyList<GetAllChecksums> cloudChecksums, bool areControllersInSync)
        {
            // The in-sync branch skips the per-category comparison and reports every category as
            // "True".
            return areControllersInSync ? 
                GetInSyncStatuses() : 
                GetOutOfSyncStatuses(cloudChecksums);
        }

        private static Dictionary<string, string> GetInSyncStatuses()
        {
            return new Dictionary<string, string>
            {
                { SyncStatus.AllInSync.ToString(), True },
                { SyncStatus.ColorsInSync.ToString(), True },
                { SyncStatus.ColorWheelsInSync.ToString(), True },
                { SyncStatus.GroupsInSync.ToString(), True },
                { SyncStatus.ThemesInSync.ToString(), True },
                { SyncStatus.SchedulesInSync.ToString(), True }
            };
        }

        private static Dictionary<string, string> GetOutOfSyncStatuses(IReadOnlyList<GetAllChecksums> cloudChecksums)
        {
            var outOfSyncChecksums = new Dictionary<string, string>();
            // Reached only when the whole-object comparison failed, so this entry is "False" while
            // the categories below can still be "True".
            outOfSyncChecksums[SyncStatus.AllInSync.ToString()] = False;
            PopulateDictionaryWithDetailedSyncStatuses(outOfSyncChecksums, cloudChecksums);
            return outOfSyncChecksums;
        }

        private static void PopulateDictionaryWithDetailedSyncStatuses(IDictionary<string, string> outOfSyncChecksums, IReadOnlyList<GetAllChecksums> cloudChecksums)
        {
            // An empty list makes this read throw, and Execute's catch reports the message. Each
            // category is "True" only if every controller's field equals the first one's by ==.
            // Example: three controllers that match in colors, wheels, groups and themes but
            // differ in Schedules give SchedulesInSync "False" and the other four "True".
            var firstChecksum = cloudChecksums[0];
            outOfSyncChecksums[SyncStatus.ColorsInSync.ToString()] = cloudChecksums.All(checksum => firstChecksum.ColorList == checksum.ColorList).ToString();
            outOfSyncChecksums[SyncStatus.ColorWheelsInSync.ToString()] = cloudChecksums.All(checksum => firstChecksum.ColorWheelList == checksum.ColorWheelList).ToString();
            outOfSyncChecksums[SyncStatus.GroupsInSync.ToString()] = cloudChecksums.All(checksum => firstChecksum.GroupList == checksum.GroupList).ToString();
            outOfSyncChecksums[SyncStatus.ThemesInSync.ToString()] = cloudChecksums.All(checksum => firstChecksum.Themes == checksum.Themes).ToString();
            outOfSyncChecksums[SyncStatus.SchedulesInSync.ToString()] = cloudChecksums.All(checksum => firstChecksum.Schedules == checksum.Schedules).ToString();
        }

        private bool AreControllersInSync(IReadOnlyList<GetAllChecksums> controllerChecksums)
        {
            // Two GetAllChecksums count as equal only when every serialized field matches; the
            // first entry is also compared with itself, which always matches.
            var firstChecksum = controllerChecksums[0];
            var doControllersHaveTheSameChecksums = controllerChecksums.All(oneControllersCloudChecksums => _localSiteSyncCacheService.AreCachesTheSame(firstChecksum, oneControllersCloudChecksums));

            return doControllersHaveTheSameChecksums;
        }
    }

}
