/*
 * Reports app and device facts read from the Android context and the Build class. Screen sizes are
 * given in density-independent units.
 */
using Xamarin.Forms;
using Veldafen.Services;
using Android.Media;

namespace Veldafen.Droid.Services
{
	public class InfoService : IInfoService
	{
		public string PackageName => Xamarin.Forms.Forms.Context.PackageName;

		public string AppVersionName => Xamarin.Forms.Forms.Context.PackageManager.GetPackageInfo(
			Xamarin.Forms.Forms.Context.PackageName, 0).VersionName;

		public double DeviceScreenWidth
		{
			get
			{
				var displayMetrics = Xamarin.Forms.Forms.Context.Resources.DisplayMetrics;
				// Pixels are divided by density: 1080 pixels at density 2.75 gives about 392.7.
				return displayMetrics.WidthPixels / displayMetrics.Density;
			}
		}

		public double DeviceScreenHeight
		{
			get
			{
				var displayMetrics = Xamarin.Forms.Forms.Context.Resources.DisplayMetrics;
				return displayMetrics.HeightPixels / displayMetrics.Density;
			}
		}


		public string DevicePlatform => "Android";

		public string OSVersion => Android.OS.Build.VERSION.Release.ToString();

		public string DeviceId => Android.OS.Build.Serial;

		/// <summary>
		/// Build.Device is the device's code name rather than its marketing model name.
		/// </summary>
		public string DeviceModel => Android.OS.Build.Device;

	}
}
