// Stand-in for the phone: starts the app as Android's launcher does (the MainLauncher activity of
// Veldafen.Droid), prints the shown page once the app has settled, and reads one command a line.
using System;
using System.IO;
using System.Reflection;

namespace Stubs.Phone
{
    public static class Program
    {
        const string Usage = "usage: Phone [--data DIR] [--mic FILE] [--photo FILE] [--lam] [--deny-mic] [--no-mail] [--app ASSEMBLY]";

        public static int Main(string[] args)
        {
            string app = "Veldafen.Droid";
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        PhoneHost.DataDirectory = Path.GetFullPath(args[++i]);
                        break;
                    case "--mic" when i + 1 < args.Length:
                        PhoneHost.MicFile = Path.GetFullPath(args[++i]);
                        break;
                    case "--photo" when i + 1 < args.Length:
                        PhoneHost.PhotoFile = Path.GetFullPath(args[++i]);
                        break;
                    case "--lam":
                        PhoneHost.LamPluggedIn = true;
                        break;
                    case "--deny-mic":
                        PhoneHost.MicrophoneGranted = false;
                        break;
                    case "--no-mail":
                        PhoneHost.HasMailAccount = false;
                        break;
                    case "--app" when i + 1 < args.Length:
                        app = args[++i];
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            // A crash is printed here and the loop below goes on reading commands, whereas on
            // Android an unhandled exception ends the app's process.
            MainThread.UnhandledException += e =>
            {
                Console.WriteLine("(the app crashed: " + e.GetType().Name + ": " + e.Message + ")");
                Console.Error.WriteLine(e);
            };
            var screen = new Screen();
            Launcher.Launch(Assembly.Load(app));
            Show(screen);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                try
                {
                    if (!screen.Execute(line))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }

                if (screen.Closed)
                {
                    Console.WriteLine("(the app is closed)");
                    break;
                }

                Show(screen);
            }

            return 0;
        }

        static void Show(Screen screen)
        {
            if (!screen.WaitIdle())
            {
                Console.WriteLine("(the app is still busy)");
            }

            Console.WriteLine(screen.Render());
        }
    }
}
