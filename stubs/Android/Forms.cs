// Stand-in for Xamarin.Forms.Platform.Android's start (Xamarin.Forms.Forms.Init, Forms.Context,
// ExportRendererAttribute): a headless platform for Xamarin.Forms on the stand-in main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Stubs;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity that called Init.</summary>
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Puts the headless platform services in place, registers what Application needs in the
        /// DependencyService and registers the exported renderers and effects of every loaded
        /// assembly.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }

            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    /// <summary>Registers a renderer type for an element type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        public bool IsInvokeRequired => !MainThread.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is always Light in this stub, whereas Xamarin.Forms on Android reads light or
        /// dark from the device's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's sizes, in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // This stub throws here, unlike Xamarin.Forms on Android, which returns the
            // application's isolated storage.
            throw new NotSupportedException("The stand-in phone has no isolated storage.");
        }

        public void OpenUriAction(Uri uri) => PhoneHost.Show("(the phone opens " + uri + ")");

        /// <summary>Runs the callback on the main thread every interval until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                    return;
                }

                lock (Timers)
                {
                    Timers.Remove(timer);
                }

                timer.Dispose();
            }));
            lock (Timers)
            {
                Timers.Add(timer);
            }

            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();

        /// <summary>Nothing is drawn, so native views have a small fixed size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Native views are never measured in this stub: each constraint is capped at 40, so an
            // unconstrained (infinite) request gives 40 × 40. Xamarin.Forms on Android measures
            // the actual native view instead.
            return new SizeRequest(new Size(Math.Min(widthConstraint, 40), Math.Min(heightConstraint, 40)));
        }
    }

    /// <summary>Animation frames, every 16 ms on the main thread while an animation runs.</summary>
    sealed class LooperTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        static readonly global::Android.Util.DisplayMetrics Metrics = new global::Android.Util.DisplayMetrics();

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);

        public override double ScalingFactor => Metrics.Density;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
