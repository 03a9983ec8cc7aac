/*
 * Reports a LAM as plugged in whenever AudioManager says a wired headset is connected to the audio
 * jack.
 */
using Veldafen.Services.LightAssignmentModule;
using Android.Media;
using Android.App;
using Android.Content;
using Application = Android.App.Application;

namespace Veldafen.Droid.Services.LightAssignmentModule
{
	public class AudioJackServiceDroid : IAudioJackService
	{
		public bool IsLamPluggedIn()
		{
			var audioManager = (AudioManager)Xamarin.Forms.Forms.Context.GetSystemService(Context.AudioService);
			return audioManager.WiredHeadsetOn;
		}
	}
}
