// Stand-in for the vendor cloud: the program. Starts the cloud with the settings of the command line
// (see CloudSettings) and runs until Ctrl+C or SIGTERM. Run stubs/Cloud/setup.sh once first (as root:
// the certificate, its trust and the hosts entries).
// Usage: dotnet run --project stubs/Cloud -- --controller 1000000101=http://127.0.0.101
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Stubs.Cloud
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            CloudSettings settings;
            try
            {
                settings = CloudSettings.Parse(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }

            var stop = new ManualResetEventSlim();
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
            using (var cloud = new CloudStandIn(settings))
            {
                cloud.Start();
                stop.Wait();
            }
            return 0;
        }
    }
}
