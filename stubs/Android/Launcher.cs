// Stand-in for Android's launcher and activity thread: starts the app's MainLauncher activity on
// the main thread (create it, then OnCreate(null)). The phone and the tests use it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Stubs
{
    public static class Launcher
    {
        /// <summary>The activity started last.</summary>
        public static Activity Activity { get; private set; }

        /// <summary>
        /// Starts the activity of <paramref name="app"/> marked [Activity(MainLauncher = true)].
        /// The app's Personal folder (its private files on Android) is PhoneHost.DataDirectory.
        /// </summary>
        public static Activity Launch(Assembly app)
        {
            Directory.CreateDirectory(PhoneHost.DataDirectory);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(PhoneHost.DataDirectory));
            Type type = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException(app.GetName().Name + " has no activity with MainLauncher = true.");
            return MainThread.Invoke(() =>
            {
                Context.AppAssembly = app;
                var activity = (Activity)Activator.CreateInstance(type);
                Activity = activity;
                activity.PerformLaunch();
                return activity;
            });
        }
    }
}
