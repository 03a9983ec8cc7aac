// Stand-in for the Android SDK bindings (Mono.Android): activities, contexts, intents and the
// device facts the 002 code reads. The phone is plain: what it holds comes from Stubs.PhoneHost.
using System;
using System.IO;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Stubs;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    /// <summary>Declares an activity; the launcher starts the one with MainLauncher = true.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : ContextWrapper
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>The hardware back key; by default it closes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }

            IsFinishing = true;
            OnStop();
        }

        /// <summary>
        /// Only the image chooser (GET_CONTENT of an image type, possibly wrapped in a chooser) is
        /// answered: with the file that PhoneHost.PhotoFile names, or cancelled when there is none.
        /// The answer arrives later on the main thread, as Android delivers it.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Intent target = intent.Action == Intent.ActionChooser ? intent.ChooserTarget : intent;
            bool image = target?.Action == Intent.ActionGetContent && (target.Type ?? "").StartsWith("image/");
            string photo = PhoneHost.PhotoFile;
            Intent data = image && File.Exists(photo) ? new Intent { Data = Android.Net.Uri.Parse("file://" + Path.GetFullPath(photo)) } : null;
            PhoneHost.Show(data != null ? "(the image chooser picks " + photo + ")" : "(the chooser is cancelled)");
            MainThread.Post(() => OnActivityResult(requestCode, data != null ? Result.Ok : Result.Canceled, data));
        }

        /// <summary>What Android's activity thread does to start an activity.</summary>
        internal void PerformLaunch()
        {
            OnCreate(null);
        }
    }

    public class Application : ContextWrapper
    {
        static readonly Application Instance = new Application();

        /// <summary>The application's context.</summary>
        public static Context Context => Instance;
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string VibratorService = "vibrator";
        public const string AudioService = "audio";

        static readonly object Vibrator = new Vibrator();
        static readonly object AudioManager = new Android.Media.AudioManager();

        /// <summary>The assembly of the launched activity: it names the package and its version.</summary>
        internal static Assembly AppAssembly { get; set; }

        public virtual string PackageName => AppAssembly?.GetName().Name.ToLowerInvariant();

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Resources Resources { get; } = new Resources();

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual object GetSystemService(string name)
        {
            switch (name)
            {
                case VibratorService:
                    return Vibrator;
                case AudioService:
                    return AudioManager;
                default:
                    return null;
            }
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class Intent
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        public string Action { get; private set; }

        public string Type { get; private set; }

        public Android.Net.Uri Data { get; set; }

        /// <summary>The intent a chooser offers to run.</summary>
        internal Intent ChooserTarget { get; private set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent { Action = ActionChooser, ChooserTarget = target };
        }
    }

    public class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public class PackageManager
    {
        /// <summary>The version name is the app assembly's version (major.minor.build).</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            return new PackageInfo { VersionName = Context.AppAssembly?.GetName().Version?.ToString(3) };
        }
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    public class ColorStateList
    {
        public Android.Graphics.Color DefaultColor { get; private set; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList { DefaultColor = color };
    }
}

namespace Android.Util
{
    /// <summary>The stand-in phone's screen: 1080 × 2280 px at density 2.625 (411 × 869 dp).</summary>
    public class DisplayMetrics
    {
        public int WidthPixels { get; } = 1080;
        public int HeightPixels { get; } = 2280;
        public float Density { get; } = 2.625f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Tiramisu = 33,
    }

    public class Build
    {
        /// <summary>Android 10 and later report "unknown" to apps.</summary>
        public static string Serial => "unknown";

        public static string Device => "generic";

        public class VERSION
        {
            public static string Release => "13";

            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public class Vibrator
    {
        public void Vibrate(long milliseconds) => PhoneHost.Show("(the phone vibrates for " + milliseconds + " ms)");
    }
}

namespace Android.Net
{
    public class Uri
    {
        public string Path { get; private set; }

        public static Uri Parse(string uriString)
        {
            return new Uri { Path = uriString.StartsWith("file://") ? uriString.Substring(7) : uriString };
        }

        public override string ToString() => "file://" + Path;
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed constants here: nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Webkit
{
    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookie() => PhoneHost.Show("(the browser's cookies are cleared)");
    }
}

namespace Android.Hardware
{
    /// <summary>002 imports this namespace without using anything of it.</summary>
    internal static class NamespaceMarker
    {
    }
}
