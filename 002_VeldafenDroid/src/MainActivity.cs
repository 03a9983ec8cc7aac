using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Prism;
using Prism.Ioc;
using Veldafen.Droid.Services;
using Veldafen.Droid.Services.Browser;
using Veldafen.Droid.Services.Database;
using Veldafen.Droid.Services.LightAssignmentModule;
using Veldafen.Droid.Services.Media;
using Veldafen.Services;
using Veldafen.Services.Browser;
using Veldafen.Services.Database;
using Veldafen.Services.LightAssignmentModule;
using Veldafen.Services.Media;
using Xamarin.Forms.Platform.Android;

namespace Veldafen.Droid
{
	[Activity(Label = "Veldafen", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
	public class MainActivity : FormsAppCompatActivity
	{
		/// <summary>The running activity; the photo picker starts the chooser from it.</summary>
		public static MainActivity Instance { get; private set; }

		/// <summary>Request code of the image chooser; its result comes back in OnActivityResult.</summary>
		public static readonly int PickImageId = 1000;

		/// <summary>Completed with the picked image's stream, or null when the user cancels.</summary>
		public TaskCompletionSource<Stream> PickImageTaskCompletionSource { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			Instance = this;

			base.OnCreate(bundle);

			Xamarin.Forms.Forms.Init(this, bundle);
			LoadApplication(new App(new AndroidInitializer()));
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
		{
			base.OnActivityResult(requestCode, resultCode, intent);

			if (requestCode == PickImageId)
			{
				if ((resultCode == Result.Ok) && (intent != null))
				{
					Android.Net.Uri uri = intent.Data;
					Stream stream = ContentResolver.OpenInputStream(uri);

					// Set the Stream as the completion of the Task
					PickImageTaskCompletionSource.SetResult(stream);
				}
				else
				{
					PickImageTaskCompletionSource.SetResult(null);
				}
			}
		}
	}

	/// <summary>Registers the Android implementations of the app's platform services.</summary>
	public class AndroidInitializer : IPlatformInitializer
	{
		public void RegisterTypes(IContainerRegistry containerRegistry)
		{
			containerRegistry.RegisterSingleton<ILAMService, LamServiceAndroid>();
			containerRegistry.Register<IAudioJackService, AudioJackServiceDroid>();
			containerRegistry.RegisterSingleton<IInfoService, InfoService>();
			containerRegistry.RegisterSingleton<IFileAccessService, FileAccessServiceAndroid>();
			containerRegistry.RegisterSingleton<IPhotoPickerService, PhotoPickerService>();
			containerRegistry.Register<IClearCookies, ClearCookies>();
		}
	}
}
