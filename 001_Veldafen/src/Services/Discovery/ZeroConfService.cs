/*
 * Finds controllers on the local network with a zeroconf domain browse. The instance service runs
 * the browse with fixed retry and timing options and turns the resulting lookup into a dictionary
 * from names to lists of strings. ZeroConfService keeps the entries whose names match and turns
 * each one into a controller with an address, a name and port 80. Any error during the walk is
 * sent to analytics, and the controllers built up to that point are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Veldafen.Services.Constants;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Helpers;
using Zeroconf;

namespace Veldafen.Services.Discovery
{
    public class ZeroConfInstanceService : IZeroConfInstanceService
    {
        public async Task<Dictionary<string, List<string>>> BrowseDomainsAsyncPassthrough()
        {
            // Cancel the browse if it takes longer than ten seconds

            var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromMilliseconds(10000));

            const int numberOfTries = 2;
            const int milliSecondsWaitBetweenEachCall = 2000;
            const int zeroConfInstanceScanTime = 5000;

            // The resolver gets two retries with a two-second delay between them and a five-second
            // scan time, set in milliseconds above, using PTR queries.
            var browseDomainsOptions = new BrowseDomainsOptions
            {
                Retries = numberOfTries,
                RetryDelay = TimeSpan.FromMilliseconds(milliSecondsWaitBetweenEachCall),
                ScanQueryType = ScanQueryType.Ptr,
                ScanTime = TimeSpan.FromMilliseconds(zeroConfInstanceScanTime)
            };

            var browseDomainsAsync = await ZeroconfResolver.BrowseDomainsAsync(browseDomainsOptions, null, cts.Token);
            Dictionary<string, List<string>> browseDomainsDictionary = null;

            if (browseDomainsAsync != null)
            {
                // A lookup has unique keys, so ToDictionary can't hit a duplicate key; each group
                // becomes a list of its values.
                browseDomainsDictionary = browseDomainsAsync.ToDictionary(k => k.Key,  v => v.ToList());
            }

            return browseDomainsDictionary;
        }
    }

    /// <summary>
    /// Turns browse results into controllers whose service names contain "veldafen", "lxzdc" or
    /// "lxtwo".
    /// </summary>
    public class ZeroConfService : IZeroConfService
    {
        private readonly IZeroConfInstanceService _zeroConfInstance;

        public ZeroConfService(IZeroConfInstanceService zeroConfInstance)
        {
            _zeroConfInstance = zeroConfInstance;
        }

        public async Task<IList<VeldafenController>> DiscoverControllersAsync()
        {
            var controllersDiscovered = new List<VeldafenController>();

            try {
                var zeroConfDevices = await _zeroConfInstance.BrowseDomainsAsyncPassthrough();

                foreach (var zeroConfDevice in zeroConfDevices)
                {
                    // Contains is case-sensitive here, so a name that has these words only in
                    // upper case is skipped.
                    if (zeroConfDevice.Key.Contains("veldafen")
                        || zeroConfDevice.Key.Contains("lxzdc")
                        || zeroConfDevice.Key.Contains("lxtwo"))
                    {
                        var ipAddress = zeroConfDevice.Value.FirstOrDefault();
                        ipAddress = ipAddress.Substring(0, ipAddress.IndexOf(":", StringComparison.Ordinal));

                        var controller = new VeldafenController
                        {
                            MdnsName = zeroConfDevice.Key.Split('.').FirstOrDefault(),
                            Port = "80",
                            IsResponding = true,
                            IpAddress = ipAddress
                        };

                        controllersDiscovered.Add(controller);
                    }
                }
            }

            catch (Exception ex)
            {
                Utilities.PublishExceptionToAnalytics(ex);
            }

            return controllersDiscovered;
        }
    }
}
