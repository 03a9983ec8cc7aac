// Stand-in for a lighting controller: the program. Starts one controller with the settings of the
// command line (see ControllerSettings) and runs until Ctrl+C or SIGTERM.
// Usage: dotnet run --project stubs/Controller -- --address 127.0.0.2 --port 80 --name lxtwo-backyard
//        --serial 123456 --type lxtwo --firmware FpApp=10.03,WiFiChip=1.2.29
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Stubs.Controller
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ControllerSettings settings;
            try
            {
                settings = ControllerSettings.Parse(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }

            var stop = new ManualResetEventSlim();
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
            using (var controller = new ControllerStandIn(settings))
            {
                controller.Start();
                stop.Wait();
            }
            return 0;
        }
    }
}
