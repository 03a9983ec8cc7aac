/*
 * Works out which connected controllers need newer firmware from the S3 bucket, asks the user
 * whether to install it, and then sends the files and waits for each controller to report the new
 * versions. GenerateControllersToBeUpdatedDictionary reads the controllers' versions and the
 * bucket listing at the same time, turns the file names into versions, and builds a per-controller
 * list of files whose bucket version is higher.
 * SendFirmwareUpdatesToControllersWithExistingDictAsync updates all controllers at once. For each
 * controller it runs the facepack, Wi-Fi, chipset and chassis steps one after another. Each step
 * polls until the controller's versions match what was sent. Per-type counters and success flags,
 * guarded by locks, decide when a type's finished event is published and what overall result the
 * completed event carries.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Connectivity;
using Veldafen.Services.Constants;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data;
using Veldafen.Services.StatusTracker;
using Prism.Events;
using Prism.Services;
using Plugin.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Veldafen.Services.FirmwareUpdate
{
    /// <summary>
    /// Sorts firmware files into facepack, Wi-Fi, chipset and chassis groups by the prefix or
    /// extension of their key. The same rules are repeated in grouping, version parsing, comparison
    /// and counting, so a new file type has to be added in all four places.
    /// </summary>
    public class VeldafenFirmwareUpdateService : IVeldafenFirmwareUpdateService
    {
        readonly ISessionData _sessionData;
        readonly IEventAggregator _eventAggregator;
        readonly IControllerCommunicationService _controllerCommunicationService;
        readonly IAmazonS3 _amazonS3Client;
        readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Checked before any S3 access. When the device is offline, the update info keeps its
        /// defaults and the S3 listing comes back empty.
        /// </summary>
        internal IVeldafenConnectivityService ConnectivityService;
        private readonly IFirmware _firmware;
        /// <summary>
        /// Holds the InProgress or Stopped state that keeps a second update run from starting while
        /// one is still going.
        /// </summary>
        private readonly ThreadSafeStatusTracker _firmwareUpdateStatusTracker;
        /// <summary>
        /// Versions parsed from the most recent bucket listing. Each call to
        /// GenerateControllersToBeUpdatedDictionary overwrites it, and it stays null until that
        /// method has run at least once.
        /// </summary>
        internal VeldafenFirmware AwsFirmwareVersions;

        const int FIVE_MINUTES_IN_MILLISECONDS = 300000;
        /// <summary>
        /// One lock per firmware type, so the controller tasks running in parallel can update that
        /// type's counter and success flag without overlapping each other.
        /// </summary>
        private static readonly object FacepackUpdatesLock = new object();
        private static readonly object WifiUpdatesLock = new object();
        private static readonly object ChipsetUpdatesLock = new object();
        private static readonly object ChassisUpdatesLock = new object();
        /// <summary>
        /// Positions of each type's list inside the nested list built by
        /// GroupFirmwareUpdateFilesForController. The send loop reads the groups back by these same
        /// indices.
        /// </summary>
        internal const int FACEPACK_LIST_INDEX = 0;
        internal const int WIFI_LIST_INDEX = 1;
        internal const int CHIPSET_LIST_INDEX = 2;
        internal const int CHASSIS_LIST_INDEX = 3;

        /// <summary>
        /// Number of controllers that still have an update of this type to finish. Each per-type
        /// step takes one off, and the step that brings it to zero publishes that type's finished
        /// event.
        /// </summary>
        internal int FacepackUpdatesExpected;
        internal int WifiUpdatesExpected;
        internal int ChipsetUpdatesExpected;
        internal int ChassisUpdatesExpected;

        /// <summary>
        /// Overall result for each type across all controllers. Once a flag is false it stays false
        /// for the rest of the run. The flags are set back to true at the start of every send.
        /// </summary>
        internal bool AllFacepackUpdatesSucceeded = true;
        internal bool AllWifiUpdatesSucceeded = true;
        internal bool AllChipsetUpdatesSucceeded = true;
        internal bool AllChassisUpdatesSucceeded = true;


        /// <summary>
        /// Creates its own status tracker, so the in-progress guard only covers calls made on this
        /// same instance.
        /// </summary>
        public VeldafenFirmwareUpdateService(ISessionData sessionData,
                                          IEventAggregator eventAggregator,
                                          IControllerCommunicationService controllerCommunicationService,
                                          IAmazonS3 amazonS3Client,
                                          IPageDialogService pageDialogService,
                                          IVeldafenConnectivityService connectivityService,
                                          IFirmware firmware)
        {
            _sessionData = sessionData;
            _eventAggregator = eventAggregator;
            _controllerCommunicationService = controllerCommunicationService;
            _amazonS3Client = amazonS3Client;
            _pageDialogService = pageDialogService;
            ConnectivityService = connectivityService;
            _firmware = firmware;
            _firmwareUpdateStatusTracker = new ThreadSafeStatusTracker();
        }

        /// <summary>
        /// Leaves every dependency and the status tracker null. Only members that use none of them
        /// can run on an instance built this way.
        /// </summary>
        public VeldafenFirmwareUpdateService()
        {
        }

        /// <summary>
        /// Refreshes the session's controller list and pings the controllers that are not
        /// answering, then reads the firmware versions from each controller. Controllers that could
        /// not be reached end up in the list that is passed on to the user alert.
        /// </summary>
        public virtual async Task<ConcurrentDictionary<VeldafenController, VeldafenFirmware>> GetFirmwareVersionsForAllControllersAsync()
        {
            ConcurrentBag<VeldafenController> controllers = _sessionData.ControllersFound;

            await _sessionData.CheckForControllersAsync();
            await _sessionData.PingNonRespondingControllersAsync();

            List<VeldafenController> unreachableControllers = new List<VeldafenController>();
            // Fills unreachableControllers as a side effect. The returned dictionary only holds
            // controllers that answered, and these are the only controllers that get compared
            // against the bucket later.
            ConcurrentDictionary<VeldafenController, VeldafenFirmware> controllerFirmwareDict = await _firmware.GetDefinedFirmwareFromTheseControllers(controllers, unreachableControllers);
            await _sessionData.AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            return controllerFirmwareDict;
        }

        /// <summary>
        /// Lists every top-level object in the firmware bucket, page by page. Returns an empty list
        /// without calling S3 when the device is offline.
        /// </summary>
        public virtual async Task<List<S3Object>> GetFirmwareVersionsFromAwsAsync()
        {
            // With MaxKeys at 10 the listing comes back in pages of at most ten keys. For example,
            // 23 objects take three requests of 10, 10 and 3 keys.
            ListObjectsV2Request listRequest = new ListObjectsV2Request()
            {
                BucketName = "veldafen-firmware-prod",
                MaxKeys = 10
            };

            List<S3Object> allFilesInBucket = new List<S3Object>();

            if (!await ConnectivityService.IsDeviceConnectedToInternet())
            {
                return allFilesInBucket;
            }

            ListObjectsV2Response successResponse;
            // Each pass sends the continuation token from the previous response. The loop ends
            // when S3 reports the listing is no longer truncated.
            do
            {
                successResponse = await _amazonS3Client.ListObjectsV2Async(listRequest);

                // A null response stops the paging and returns whatever was gathered so far.
                if (successResponse == null)
                    break;

                // Keys that contain a slash sit under a folder-like prefix. They are left out, so
                // only files at the bucket root count as firmware.
                allFilesInBucket.AddRange(successResponse.S3Objects.Where(s3 => !s3.Key.Contains("/")));

                listRequest.ContinuationToken = successResponse.NextContinuationToken;
            } while (successResponse.IsTruncated);

            return allFilesInBucket;
        }

        /// <summary>
        /// Returns the cached versions without doing a new lookup. The value can be null or out of
        /// date if no comparison has run yet.
        /// </summary>
        public VeldafenFirmware GetLastAwsFirmwareVersions()
        {
            return AwsFirmwareVersions;
        }

        /// <summary>
        /// The returned info keeps its defaults, with no prompt, when offline, when nothing needs
        /// updating, or on a VeldafenOne system. The user is asked only when at least one controller
        /// has files pending.
        /// </summary>
        public async Task<FirmwareUpdateInfo> GetFirmwareUpdateInfo()
        {
            var firmwareUpdateInfo = new FirmwareUpdateInfo();
            if (!await ConnectivityService.IsDeviceConnectedToInternet())
            {
                return firmwareUpdateInfo;
            }

            // Null here means one of the two lookups threw. The check below treats that the same
            // as having nothing to update.
            Dictionary<VeldafenController, List<S3Object>> firmwareFilesToUpdateByController = await GenerateControllersToBeUpdatedDictionary();

            if (!IsVeldafenTwoSystemThatNeedsUpdate(firmwareFilesToUpdateByController))
            {
                return firmwareUpdateInfo;
            }

            // The file dictionary is attached whatever the user answers, so the caller can still
            // inspect which files are pending.
            firmwareUpdateInfo.IsFirmwareUpdateRequiredAndRequested = await AskUserIfTheyWantToUpdate();
            firmwareUpdateInfo.FirmwareFilesToUpdateByController = firmwareFilesToUpdateByController;
            return firmwareUpdateInfo;
        }

        /// <summary>
        /// Builds a fresh dictionary and sends it. If building it failed, the completed event is
        /// published with false and nothing is sent.
        /// </summary>
        public async Task SendFirmwareUpdatesToControllersAsync()
        {
            Dictionary<VeldafenController, List<S3Object>> firmwareFilesToUpdateByController = await GenerateControllersToBeUpdatedDictionary();
            if (firmwareFilesToUpdateByController == null)
            {
                _eventAggregator.GetEvent<FirmwareUpdateCompletedEvent>().Publish(false);
                return;
            }
            await SendFirmwareUpdatesToControllersWithExistingDictAsync(firmwareFilesToUpdateByController);
        }

        /// <summary>
        /// Skips the call and publishes nothing if a run is already in progress. Otherwise it sends
        /// every controller its grouped files. The finally block always publishes the completed
        /// event and sets the status back to Stopped, even when a step throws.
        /// </summary>
        public virtual async Task SendFirmwareUpdatesToControllersWithExistingDictAsync(Dictionary<VeldafenController, List<S3Object>> controllersToBeUpdatedDict)
        {
            if (_firmwareUpdateStatusTracker.IsInProgress())
            {
                return;
            }

            _firmwareUpdateStatusTracker.UpdateStatusToBe((int)FirmwareUpdateProgressStatusType.InProgress);
            bool updateSucceeded = false;
            try
            {
                // Cleared before counting so that a failure from an earlier run does not carry
                // over into this one.
                AllFacepackUpdatesSucceeded = true;
                AllWifiUpdatesSucceeded = true;
                AllChipsetUpdatesSucceeded = true;
                AllChassisUpdatesSucceeded = true;

                // Has to run before any controller task starts, because the per-type steps count
                // down from these numbers.
                CalculateNumberOfExpectedUpdatesPerType(controllersToBeUpdatedDict);

                //Wait for all controllers to complete the update process
                await Task.WhenAll(controllersToBeUpdatedDict.Keys.Select(async controller =>
                {
                    // Controllers run in parallel, but inside one controller the four types run in
                    // a fixed order. Each type waits until the previous one has finished polling.
                    List<List<S3FirmwareFile>> groupedFileList = GroupFirmwareUpdateFilesForController(controllersToBeUpdatedDict, controller);

                    // Send all Facepack files from the AWS download
                    await UpdateFacepackFilesAsync(controller, groupedFileList[FACEPACK_LIST_INDEX]);

                    // Send all Wi-Fi controller files from the AWS download
                    await UpdateWifiFilesAsync(controller, groupedFileList[WIFI_LIST_INDEX]);

                    // Send all Wi-Fi chip files from the AWS download
                    await UpdateWifiChipFilesAsync(controller, groupedFileList[CHIPSET_LIST_INDEX]);

                    // Send all Chassis files from the AWS download
                    await UpdateChassisFilesAsync(controller, groupedFileList[CHASSIS_LIST_INDEX]);
                }));

                // Still false if anything above threw. The finally block then publishes a failed
                // result and the exception carries on to the caller.
                updateSucceeded = AllFacepackUpdatesSucceeded && AllWifiUpdatesSucceeded && AllChipsetUpdatesSucceeded && AllChassisUpdatesSucceeded;
            }
            finally
            {
                // Runs on every path that passed the in-progress check, so listeners always get
                // exactly one completed event per run that actually started.
                _eventAggregator.GetEvent<FirmwareUpdateCompletedEvent>().Publish(updateSucceeded);
                _firmwareUpdateStatusTracker.UpdateStatusToBe((int)FirmwareUpdateProgressStatusType.Stopped);
            }
        }

        /// <summary>
        /// Splits one controller's S3 objects into four lists of downloadable files, at the indices
        /// given by the list constants. Keys that match none of the rules are dropped.
        /// </summary>
        internal static List<List<S3FirmwareFile>> GroupFirmwareUpdateFilesForController(Dictionary<VeldafenController, List<S3Object>> controllersToBeUpdatedDict, VeldafenController controller)
        {
           // Inserting at 0, 1, 2 and 3 in that order puts each list at the position named by its
           // constant.
           List<List<S3FirmwareFile>> fileListWithinFileList = new List<List<S3FirmwareFile>>();
            fileListWithinFileList.Insert(FACEPACK_LIST_INDEX, new List<S3FirmwareFile>());
            fileListWithinFileList.Insert(WIFI_LIST_INDEX, new List<S3FirmwareFile>());
            fileListWithinFileList.Insert(CHIPSET_LIST_INDEX, new List<S3FirmwareFile>());
            fileListWithinFileList.Insert(CHASSIS_LIST_INDEX, new List<S3FirmwareFile>());

            foreach (S3Object firmwareFile in controllersToBeUpdatedDict[controller])
            {
                // The order of the checks decides where a key goes. A key with a facepack or Wi-Fi
                // prefix stays in that group even if it ends in .bin, and a chassis-prefixed key
                // that ends in .bin goes to chipset. All matching here ignores case.
                if (firmwareFile.Key.StartsWith("l2bl", StringComparison.OrdinalIgnoreCase) ||
                    firmwareFile.Key.StartsWith("l2fp", StringComparison.OrdinalIgnoreCase) ||
                    firmwareFile.Key.StartsWith("l2fl", StringComparison.OrdinalIgnoreCase))
                {
                    S3FirmwareFile fileToUpdate = CreateFileFromS3Object(firmwareFile);
                    fileListWithinFileList[FACEPACK_LIST_INDEX].Add(fileToUpdate);
                }
                else if (firmwareFile.Key.StartsWith("l2wa", StringComparison.OrdinalIgnoreCase) ||
                         firmwareFile.Key.StartsWith("l2wb", StringComparison.OrdinalIgnoreCase))
                {
                    S3FirmwareFile fileToUpdate = CreateFileFromS3Object(firmwareFile);
                    fileListWithinFileList[WIFI_LIST_INDEX].Add(fileToUpdate);
                }
                else if (firmwareFile.Key.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))
                {
                    S3FirmwareFile fileToUpdate = CreateFileFromS3Object(firmwareFile);
                    fileListWithinFileList[CHIPSET_LIST_INDEX].Add(fileToUpdate);
                }
                else if (firmwareFile.Key.StartsWith("l2ch", StringComparison.OrdinalIgnoreCase))
                {
                    S3FirmwareFile fileToUpdate = CreateFileFromS3Object(firmwareFile);
                    fileListWithinFileList[CHASSIS_LIST_INDEX].Add(fileToUpdate);
                }
            }

            return fileListWithinFileList;
        }

        /// <summary>
        /// Returns null for a null sequence. ParseFirmwareVersionsFromS3Objects passes that null
        /// straight through.
        /// </summary>
        internal static List<S3FirmwareFile> CreateFileListFromS3Objects(IEnumerable<S3Object> s3Objects)
        {
            return s3Objects?.Select(CreateFileFromS3Object).ToList();
        }

        internal static S3FirmwareFile CreateFileFromS3Object(S3Object firmwareFile)
        {
            // The key is lowercased both in the URL and in FileName. Later prefix checks on
            // FileName therefore see lowercase text.
            string url = VeldafenConstants.S3BucketUrlPrefix + firmwareFile.Key.ToLower();

            return new S3FirmwareFile
            {
                URL = url,
                FileSize = (int)firmwareFile.Size,
                FileName = firmwareFile.Key.ToLower()
            };
        }

        /// <summary>
        /// Builds a version set from file names by taking the first file that matches each type. A
        /// type with no matching file keeps a null version. Files with the l2fl prefix are sent
        /// along with the facepack but never produce a version.
        /// </summary>
        internal virtual VeldafenFirmware ParseFirmwareVersionsFromS3Objects(IList<S3FirmwareFile> s3ObjectsToParse)
        {
            if (s3ObjectsToParse == null)
            {
                return null;
            }

            VeldafenFirmware firmware = new VeldafenFirmware();

            S3FirmwareFile fpBootFile = s3ObjectsToParse.FirstOrDefault(s3O => s3O.FileName.StartsWith("l2bl", StringComparison.OrdinalIgnoreCase));
            S3FirmwareFile fpAppFile = s3ObjectsToParse.FirstOrDefault(s3O => s3O.FileName.StartsWith("l2fp", StringComparison.OrdinalIgnoreCase));
            S3FirmwareFile wifiBootFile = s3ObjectsToParse.FirstOrDefault(s3O => s3O.FileName.StartsWith("l2wb", StringComparison.OrdinalIgnoreCase));
            S3FirmwareFile wifiAppFile = s3ObjectsToParse.FirstOrDefault(s3O => s3O.FileName.StartsWith("l2wa", StringComparison.OrdinalIgnoreCase));
            // Only one chipset file is parsed. If several keys end in .bin, the first one in list
            // order wins.
            S3FirmwareFile wifiChipFile = s3ObjectsToParse.FirstOrDefault(s3O => s3O.FileName.EndsWith(".bin", StringComparison.OrdinalIgnoreCase));
            S3FirmwareFile chassisFile = s3ObjectsToParse.FirstOrDefault(s3O => s3O.FileName.StartsWith("l2ch", StringComparison.OrdinalIgnoreCase));

            // Characters 4 to 7 of the name become a dotted version. For example, a name like
            // "l2fp0123.hex" gives "0123" and then "01.23". The first four characters are always
            // the type prefix.
            firmware.FpBoot = fpBootFile?.FileName.Substring(4, 4).Insert(2, ".");
            firmware.FpApp = fpAppFile?.FileName.Substring(4, 4).Insert(2, ".");
            firmware.WiFiApp = wifiAppFile?.FileName.Substring(4, 4).Insert(2, ".");
            firmware.WiFiBoot = wifiBootFile?.FileName.Substring(4, 4).Insert(2, ".");
            firmware.Chassis = chassisFile?.FileName.Substring(4, 4).Insert(2, ".");

            // Without a chipset file, WiFiChip stays null and the other versions are returned as
            // they are.
            if (wifiChipFile == null)
            {
                return firmware;
            }

            string wifiChipFirmwareVersion = ExtractFirmwareVersionFromChipsetFirmwareFileName(wifiChipFile.FileName);
            firmware.WiFiChip = wifiChipFirmwareVersion;

            return firmware;
        }

        /// <summary>
        /// Cuts the name at its first dot, splits the rest on underscores and joins the numeric
        /// parts with dots. For example, "fw_1_20_3.bin" becomes "fw_1_20_3", then "1.20.3". Parts
        /// that are not numbers are skipped, and int.TryParse drops leading zeros, so "07" becomes
        /// "7".
        /// </summary>
        private static string ExtractFirmwareVersionFromChipsetFirmwareFileName(string chipsetFirmwareFileName)
        {
            string wifiChipFirmwareVersion = chipsetFirmwareFileName.Remove(chipsetFirmwareFileName.IndexOf('.'));

            // A name that starts with a dot leaves an empty string, which is returned as it is.
            if (string.IsNullOrWhiteSpace(wifiChipFirmwareVersion))
            {
                return wifiChipFirmwareVersion;
            }

            string[] wifiChipFirmwareSplitByUnderscore = wifiChipFirmwareVersion.Split('_');

            var wifiVersionAsString = new StringBuilder();

            foreach (string value in wifiChipFirmwareSplitByUnderscore)
            {
                if (int.TryParse(value, out int wifiVersionNumber))
                {
                    // Each number gets a dot after it, so the finished text always has one extra
                    // dot at the end.
                    wifiVersionAsString.Append($"{wifiVersionNumber}.");
                }
            }

            // Removes that extra dot at the end.
            wifiVersionAsString.Remove(wifiVersionAsString.ToString().Length - 1, 1);
            wifiChipFirmwareVersion = wifiVersionAsString.ToString();

            return wifiChipFirmwareVersion;
        }

        /// <summary>
        /// True only for a non-VeldafenOne system where at least one controller has a file to install.
        /// Null input, meaning the lookup failed, counts as nothing to update.
        /// </summary>
        private static bool IsVeldafenTwoSystemThatNeedsUpdate(Dictionary<VeldafenController, List<S3Object>> firmwareFilesToUpdateByController)
        {
            return firmwareFilesToUpdateByController != null
                && firmwareFilesToUpdateByController.Keys.Any(k => firmwareFilesToUpdateByController[k].Count > 0)
                && Globals.VeldafenSystemType != VeldafenSystemType.VeldafenOne;
        }

        /// <summary>
        /// Runs the controller lookup and the bucket listing at the same time, then compares them.
        /// Returns null if either of them threw. As a side effect it refreshes AwsFirmwareVersions.
        /// </summary>
        internal virtual async Task<Dictionary<VeldafenController, List<S3Object>>> GenerateControllersToBeUpdatedDictionary()
        {
            ConcurrentDictionary<VeldafenController, VeldafenFirmware> controllerFirmwareDict = null;
            List<S3Object> awsS3Objects = null;
            // Each task stores its result in a captured local variable. Those locals are only read
            // after WhenAll has finished, so both are already set by then.
            Task firmwareFuncTask = Task.Run(async () => controllerFirmwareDict = await GetFirmwareVersionsForAllControllersAsync());
            Task awsFuncTask = Task.Run(async () => awsS3Objects = await GetFirmwareVersionsFromAwsAsync());

            try
            {
                await Task.WhenAll(firmwareFuncTask, awsFuncTask);
            }
            catch (Exception e)
            {
                // The exception is reported to analytics and not rethrown. Callers see only the
                // null result.
                Utilities.PublishExceptionToAnalytics(e);
                return null;
            }

            // When offline, the bucket list is empty, so the parsed AWS versions are all null.
            List<S3FirmwareFile> s3ObjectsOfInterest = CreateFileListFromS3Objects(awsS3Objects);
            AwsFirmwareVersions = ParseFirmwareVersionsFromS3Objects(s3ObjectsOfInterest);

            // The raw S3 objects are passed along as well, because the comparison picks the actual
            // files to send from them by key.
            return CompareAwsFirmwareToEachControllerFirmware(AwsFirmwareVersions, controllerFirmwareDict, awsS3Objects);
        }

        /// <summary>
        /// Sends this controller's facepack files as one firmware request and polls until the
        /// versions match. It then counts this controller off the facepack total. An empty list
        /// skips everything, so it neither publishes nor decrements.
        /// </summary>
        internal virtual async Task UpdateFacepackFilesAsync(VeldafenController controller, List<S3FirmwareFile> facepackFileList)
        {
            if (facepackFileList.Count > 0)
            {
                _eventAggregator.GetEvent<FirmwareUpdateBeganForTypeEvent>().Publish(FirmwareType.Facepack);

                var facepackFirmware = new UpdateFirmwareBase
                {
                    Type = FirmwareType.Facepack,
                    NumFiles = facepackFileList.Count,
                    Files = facepackFileList
                };

                // False here means the controller did not accept the request. The result then
                // stays false without any polling, and it still counts as one finished facepack
                // update.
                bool facepackFirmwareCalledSuccessfully = await _controllerCommunicationService.StartFirmwareUpdateAsync(controller, facepackFirmware);
                bool updateSuceeded = false;

                if (facepackFirmwareCalledSuccessfully)
                {
                    // Don't call this from an event handler but instead wait for the controller to come back online.
                    updateSuceeded = await WaitForFirmwareUpdateToComplete(controller, facepackFirmware);
                    PublishResultsToAnalytics(FirmwareType.Facepack, updateSuceeded);
                }

                // The success flag and the counter are read and changed together under the lock.
                // This keeps only one task seeing the counter reach zero, so the finished event
                // for the type goes out once.
                lock (FacepackUpdatesLock)
                {
                    if (AllFacepackUpdatesSucceeded)
                    {
                        AllFacepackUpdatesSucceeded = updateSuceeded;
                    }

                    // The number of controllers that reach this point matches the count from
                    // CalculateNumberOfExpectedUpdatesPerType, provided both classify the keys the
                    // same way.
                    FacepackUpdatesExpected--;

                    if (FacepackUpdatesExpected == 0)
                    {
                        var updateFirmwareResults = new FirmwareUpdateResults
                        {
                            FirmwareTypeUpdated = FirmwareType.Facepack,
                            UpdateSucceeded = AllFacepackUpdatesSucceeded
                        };

                        _eventAggregator.GetEvent<FirmwareUpdateFinishedForTypeEvent>().Publish(updateFirmwareResults);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the facepack step for chassis files, but allows a much longer polling window
        /// before it gives up.
        /// </summary>
        internal virtual async Task UpdateChassisFilesAsync(VeldafenController controller, List<S3FirmwareFile> chassisFileList)
        {
            if (chassisFileList.Count > 0)
            {
                _eventAggregator.GetEvent<FirmwareUpdateBeganForTypeEvent>().Publish(FirmwareType.Chassis);

                var chassisFirmware = new UpdateFirmwareBase
                {
                    Type = FirmwareType.Chassis,
                    NumFiles = chassisFileList.Count,
                    Files = chassisFileList
                };

                bool chassisFirmwareCalledSuccessfully = await _controllerCommunicationService.StartFirmwareUpdateAsync(controller, chassisFirmware);
                bool updateSucceeded = false;

                if (chassisFirmwareCalledSuccessfully)
                {
                    // Don't call this from an event handler but instead wait for the controller to come back online.
                    updateSucceeded = await WaitForFirmwareUpdateToComplete(controller, chassisFirmware, initialDelayInMilliseconds: 10000, timeoutInMilliseconds: 1380000 /* 23 minutes */);
                    PublishResultsToAnalytics(FirmwareType.Chassis, updateSucceeded);
                }

                lock (ChassisUpdatesLock)
                {
                    if (AllChassisUpdatesSucceeded)
                    {
                        AllChassisUpdatesSucceeded = updateSucceeded;
                    }

                    ChassisUpdatesExpected--;

                    if (ChassisUpdatesExpected == 0)
                    {
                        var updateFirmwareResults = new FirmwareUpdateResults
                        {
                            FirmwareTypeUpdated = FirmwareType.Chassis,
                            UpdateSucceeded = AllChassisUpdatesSucceeded
                        };

                        _eventAggregator.GetEvent<FirmwareUpdateFinishedForTypeEvent>().Publish(updateFirmwareResults);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the facepack step for Wi-Fi app and Wi-Fi boot files, with the default
        /// polling times.
        /// </summary>
        internal virtual async Task UpdateWifiFilesAsync(VeldafenController controller, List<S3FirmwareFile> wifiFileList)
        {
            if (wifiFileList.Count > 0)
            {
                _eventAggregator.GetEvent<FirmwareUpdateBeganForTypeEvent>().Publish(FirmwareType.Wifi);

                var wifiFirmware = new UpdateFirmwareBase
                {
                    Type = FirmwareType.Wifi,
                    NumFiles = wifiFileList.Count,
                    Files = wifiFileList
                };

                bool wifiFirmwareCalledSuccessfully = await _controllerCommunicationService.StartFirmwareUpdateAsync(controller, wifiFirmware);
                bool updateSucceeded = false;

                if (wifiFirmwareCalledSuccessfully)
                {
                    // Don't call this from an event handler but instead wait for the controller to come back online.
                    updateSucceeded = await WaitForFirmwareUpdateToComplete(controller, wifiFirmware);
                    PublishResultsToAnalytics(FirmwareType.Wifi, updateSucceeded);
                }

                lock (WifiUpdatesLock)
                {
                    if (AllWifiUpdatesSucceeded)
                    {
                        AllWifiUpdatesSucceeded = updateSucceeded;
                    }

                    WifiUpdatesExpected--;

                    if (WifiUpdatesExpected == 0)
                    {
                        var updateFirmwareResults = new FirmwareUpdateResults
                        {
                            FirmwareTypeUpdated = FirmwareType.Wifi,
                            UpdateSucceeded = AllWifiUpdatesSucceeded
                        };

                        _eventAggregator.GetEvent<FirmwareUpdateFinishedForTypeEvent>().Publish(updateFirmwareResults);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the facepack step for chipset files, with the default polling times.
        /// </summary>
        internal virtual async Task UpdateWifiChipFilesAsync(VeldafenController controller, List<S3FirmwareFile> wifiChipFileList)
        {
            if (wifiChipFileList.Count > 0)
            {
                _eventAggregator.GetEvent<FirmwareUpdateBeganForTypeEvent>().Publish(FirmwareType.Chipset);

                var wifiChipFirmware = new UpdateFirmwareBase
                {
                    Type = FirmwareType.Chipset,
                    NumFiles = wifiChipFileList.Count,
                    Files = wifiChipFileList
                };

                bool wifiChipFirmwareCalledSuccessfully = await _controllerCommunicationService.StartFirmwareUpdateAsync(controller, wifiChipFirmware);
                bool updateSucceeded = false;

                if (wifiChipFirmwareCalledSuccessfully)
                {
                    // Don't call this from an event handler but instead wait for the controller to come back online.
                    updateSucceeded = await WaitForFirmwareUpdateToComplete(controller, wifiChipFirmware);
                    PublishResultsToAnalytics(FirmwareType.Chipset, updateSucceeded);
                }

                lock (ChipsetUpdatesLock)
                {
                    if (AllChipsetUpdatesSucceeded)
                    {
                        AllChipsetUpdatesSucceeded = updateSucceeded;
                    }

                    ChipsetUpdatesExpected--;

                    if (ChipsetUpdatesExpected == 0)
                    {
                        var updateFirmwareResults = new FirmwareUpdateResults
                        {
                            FirmwareTypeUpdated = FirmwareType.Chipset,
                            UpdateSucceeded = AllChipsetUpdatesSucceeded
                        };

                        _eventAggregator.GetEvent<FirmwareUpdateFinishedForTypeEvent>().Publish(updateFirmwareResults);
                    }
                }
            }
        }

        /// <summary>
        /// Waits, then asks the controller for its versions every periodBetweenCalls until they
        /// match the files sent or the timeout runs out. A null reply from the controller just
        /// counts as not done yet.
        /// </summary>
        internal virtual async Task<bool> WaitForFirmwareUpdateToComplete(VeldafenController controller, UpdateFirmwareBase firmwareUpdateData, int initialDelayInMilliseconds = 10000, int periodBetweenCalls = 5000, 
            int timeoutInMilliseconds = FIVE_MINUTES_IN_MILLISECONDS)
        {
            // Gives the controller time to start installing before the first version check.
            await Task.Delay(initialDelayInMilliseconds);
            
            bool updateIsComplete = false;
            // The timeout is measured from after the initial delay. With the defaults, the longest
            // wait is about 10 s plus 5 minutes, plus the last reply time and gap.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            while (!updateIsComplete && stopwatch.ElapsedMilliseconds < timeoutInMilliseconds)
            {
                VeldafenFirmware controllerFirmware = await _controllerCommunicationService.GetFirmwareVersionsAsync(controller);
                updateIsComplete = IsControllerUpdated(controllerFirmware, firmwareUpdateData);
                // The gap also runs after a successful check, so a success is reported one period
                // later than it was seen.
                await Task.Delay(periodBetweenCalls);
            }

            return updateIsComplete;
        }

        /// <summary>
        /// Parses the versions that were sent out of the update's own file names and compares them
        /// to what the controller reports. False if either input is null.
        /// </summary>
        internal virtual bool IsControllerUpdated(VeldafenFirmware controllerFirmware, UpdateFirmwareBase firmwareUpdateData)
        {
            if (controllerFirmware == null || firmwareUpdateData == null)
            {
                return false;
            }

            VeldafenFirmware updatedFirmware = ParseFirmwareVersionsFromS3Objects(firmwareUpdateData.Files);
            return AnyFirmwareVersionMismatches(controllerFirmware, updatedFirmware);
        }

        /// <summary>
        /// Despite its name, this returns true only when every version the update carries, meaning
        /// one above zero, equals the controller's version. Types not in the update are ignored.
        /// </summary>
        private static bool AnyFirmwareVersionMismatches(VeldafenFirmware controllerFirmware, VeldafenFirmware updatedFirmware)
        {
            // Note: 0 indicates the firmware was not updated.

            if ((updatedFirmware.WiFiAppInt > 0) && (updatedFirmware.WiFiAppInt != controllerFirmware.WiFiAppInt))
            {
                return false;
            }

            if ((updatedFirmware.WiFiBootInt > 0) && (updatedFirmware.WiFiBootInt != controllerFirmware.WiFiBootInt))
            {
                return false;
            }

            if ((updatedFirmware.WiFiChipInt > 0) && (updatedFirmware.WiFiChipInt != controllerFirmware.WiFiChipInt))
            {
                return false;
            }

            if ((updatedFirmware.FpBootInt > 0) && (updatedFirmware.FpBootInt != controllerFirmware.FpBootInt))
            {
                return false;
            }

            if ((updatedFirmware.FpAppInt > 0) && (updatedFirmware.FpAppInt != controllerFirmware.FpAppInt))
            {
                return false;
            }

            if ((updatedFirmware.ChassisInt > 0) && (updatedFirmware.ChassisInt != controllerFirmware.ChassisInt))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the update prompt and returns true when the user taps the update button, false
        /// when they choose ignore.
        /// </summary>
        internal virtual async Task<bool> AskUserIfTheyWantToUpdate()
        {
            return await _pageDialogService.DisplayAlertAsync(AppStrings.FIRMWARE_UPDATE_AVAILABLE_TITLE, AppStrings.FIRMWARE_UPDATE_AVAILABLE_MESSAGE, AppStrings.UPDATE_NOW_BUTTON_TEXT, AppStrings.IGNORE_BUTTON_TEXT);
        }

        /// <summary>
        /// Gives every controller an entry, even when its list is empty. A file is added only when
        /// the bucket version is higher and the controller reported a version above zero. For
        /// example, bucket FpApp 5 against controller 3 adds the l2fp file, but against controller
        /// 0 it adds nothing.
        /// </summary>
        internal virtual Dictionary<VeldafenController, List<S3Object>> CompareAwsFirmwareToEachControllerFirmware(VeldafenFirmware awsFirmware, 
            ConcurrentDictionary<VeldafenController, VeldafenFirmware> controllerFirmwareDict, List<S3Object> awsS3Objects)
        {
            var controllerFilesToUpdate = new Dictionary<VeldafenController, List<S3Object>>();
            foreach (KeyValuePair<VeldafenController, VeldafenFirmware> kvp in controllerFirmwareDict)
            {
                VeldafenController controller = kvp.Key;
                VeldafenFirmware controllerFirmware = kvp.Value;
                // The empty list keeps the controller in the dictionary.
                // IsVeldafenTwoSystemThatNeedsUpdate checks the list counts, not whether a key is
                // present.
                controllerFilesToUpdate.Add(controller, new List<S3Object>());

                // Face Pack Updates
                if (awsFirmware.FpAppInt > controllerFirmware.FpAppInt && controllerFirmware.FpAppInt > 0)
                {
                    // A newer facepack app sends the first l2fp object. It also sends the first
                    // l2fl object if there is one, which is never compared on its own.
                    S3Object fRamFileFromAws = awsS3Objects.FirstOrDefault(aws => aws.Key.StartsWith("l2fp", StringComparison.OrdinalIgnoreCase));
                    controllerFilesToUpdate[controller].Add(fRamFileFromAws);

                    S3Object flashFileFromAws = awsS3Objects.FirstOrDefault(aws => aws.Key.StartsWith("l2fl", StringComparison.OrdinalIgnoreCase));
                    
                    if(flashFileFromAws != null)
                        controllerFilesToUpdate[controller].Add(flashFileFromAws);
                }

                if (awsFirmware.FpBootInt > controllerFirmware.FpBootInt && controllerFirmware.FpBootInt > 0)
                {
                    S3Object bootLoaderFileFromAws = awsS3Objects.FirstOrDefault(aws => aws.Key.StartsWith("l2bl", StringComparison.OrdinalIgnoreCase));
                    controllerFilesToUpdate[controller].Add(bootLoaderFileFromAws);
                }

                // Wi-Fi Updates
                if (awsFirmware.WiFiAppInt > controllerFirmware.WiFiAppInt && controllerFirmware.WiFiAppInt > 0)
                {
                    S3Object wiFiAppFileFromAws = awsS3Objects.FirstOrDefault(aws => aws.Key.StartsWith("l2wa", StringComparison.OrdinalIgnoreCase));
                    controllerFilesToUpdate[controller].Add(wiFiAppFileFromAws);
                }

                if (awsFirmware.WiFiBootInt > controllerFirmware.WiFiBootInt && controllerFirmware.WiFiBootInt > 0)
                {
                    S3Object wiFiBootLoaderFileFromAws = awsS3Objects.FirstOrDefault(aws => aws.Key.StartsWith("l2wb", StringComparison.OrdinalIgnoreCase));
                    controllerFilesToUpdate[controller].Add(wiFiBootLoaderFileFromAws);
                }

                if (awsFirmware.WiFiChipInt > controllerFirmware.WiFiChipInt && controllerFirmware.WiFiChipInt > 0)
                {
                    S3Object wiFiChipFileFromAws = awsS3Objects.FirstOrDefault(aws => aws.Key.EndsWith(".bin", StringComparison.OrdinalIgnoreCase));
                    controllerFilesToUpdate[controller].Add(wiFiChipFileFromAws);
                }

                // Chassis Updates
                if (awsFirmware.ChassisInt > controllerFirmware.ChassisInt && controllerFirmware.ChassisInt > 0)
                {
                    S3Object chassisFileFromAws = awsS3Objects.FirstOrDefault(aws => aws.Key.StartsWith("l2ch", StringComparison.OrdinalIgnoreCase));
                    controllerFilesToUpdate[controller].Add(chassisFileFromAws);
                }
            }

            return controllerFilesToUpdate;
        }

        /// <summary>
        /// Counts, for each type, the controllers that have at least one file of it. A controller
        /// with both facepack files still counts once, which matches the one countdown per
        /// controller in the update steps.
        /// </summary>
        internal void CalculateNumberOfExpectedUpdatesPerType(Dictionary<VeldafenController, List<S3Object>> controllersWithUpdatesDict)
        {
            FacepackUpdatesExpected = 0;
            ChipsetUpdatesExpected = 0;
            WifiUpdatesExpected = 0;
            ChassisUpdatesExpected = 0;

            foreach (List<S3Object> controllerUpdateList in controllersWithUpdatesDict.Values)
            {
                // These StartsWith and EndsWith calls use the default overloads. That makes them
                // case-sensitive and culture-sensitive, while the grouping method ignores case.
                if (controllerUpdateList.Any(f => f.Key.StartsWith("l2fp")) || 
                    controllerUpdateList.Any(f => f.Key.StartsWith("l2bl")) ||
                    controllerUpdateList.Any(f => f.Key.StartsWith("l2fl")))
                {
                    FacepackUpdatesExpected++;
                }
                if (controllerUpdateList.Any(f => f.Key.StartsWith("l2wa")) ||
                    controllerUpdateList.Any(f => f.Key.StartsWith("l2wb")))
                {
                    WifiUpdatesExpected++;
                }
                if (controllerUpdateList.Any(f => f.Key.EndsWith(".bin")))
                {
                    ChipsetUpdatesExpected++;
                }
                if (controllerUpdateList.Any(f => f.Key.StartsWith("l2ch")))
                {
                    ChassisUpdatesExpected++;
                }
            }
        }

        /// <summary>
        /// Publishes one analytics event named "Firmware Updates". Its single entry maps the
        /// firmware type's name to "True" or "False".
        /// </summary>
        internal void PublishResultsToAnalytics(FirmwareType firmwareTypeUpdated, bool updateSucceeded)
        {
            var customAzureData = new Dictionary<string, string>
            {
                { firmwareTypeUpdated.ToString(), updateSucceeded.ToString() }
            };

            var analyticsData = new AzureAnalyticsData("Firmware Updates", customAzureData);

            _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);
        }
    }
}
