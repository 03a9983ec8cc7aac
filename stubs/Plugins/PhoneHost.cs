// Stand-in for the phone itself: what the phone holds and shows outside the app's pages.
// The plugin and platform stand-ins read these; stubs/Phone and the tests set them.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Stubs
{
    public static class PhoneHost
    {
        /// <summary>The phone's storage: settings, secure storage and the app's database live here.</summary>
        public static string DataDirectory { get; set; } =
            Environment.GetEnvironmentVariable("VELDAFEN_PHONE_DATA") ?? Path.Combine(Path.GetTempPath(), "veldafen-phone");

        /// <summary>What the phone shows outside the app: a composed e-mail, an opened URL, a vibration.</summary>
        public static Action<string> Show { get; set; } = Console.WriteLine;

        /// <summary>Whether the user grants the microphone when asked.</summary>
        public static bool MicrophoneGranted { get; set; } = true;

        /// <summary>Whether an e-mail account is set up on the phone.</summary>
        public static bool HasMailAccount { get; set; } = true;

        /// <summary>Whether the light-assignment module is plugged into the audio jack.</summary>
        public static bool LamPluggedIn { get; set; }

        /// <summary>16-bit mono PCM file the microphone reads; null means silence.</summary>
        public static string MicFile { get; set; }

        /// <summary>Image file the photo chooser answers with; null means the user cancels.</summary>
        public static string PhotoFile { get; set; }

        /// <summary>
        /// Runs the app's work on the network (a browse, a cloud request), wherever it was started
        /// from, as an operation of the phone's main thread until it ends, so the app is not taken
        /// as settled while it is under way.
        /// </summary>
        internal static async Task<T> AppWork<T>(Func<Task<T>> work)
        {
            Device.BeginInvokeOnMainThread(() => SynchronizationContext.Current?.OperationStarted());
            try
            {
                return await work().ConfigureAwait(false);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => SynchronizationContext.Current?.OperationCompleted());
            }
        }
    }
}
