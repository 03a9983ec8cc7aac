using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Veldafen.Services.Media;

namespace Veldafen.Droid.Services.Media
{
	/// <summary>
	/// Opens the system image chooser and hands back a task for the chosen image's stream.
	/// </summary>
	public class PhotoPickerService : IPhotoPickerService
	{
		public Task<Stream> GetImageStreamAsync()
		{
			// Define the Intent for getting images
			Android.Content.Intent intent = new Android.Content.Intent();
			intent.SetType("image/*");
			intent.SetAction(Android.Content.Intent.ActionGetContent);
			// Start the picture-picker activity (resumes in MainActivity.cs)
			var mainActivity = (Android.App.Activity)MainActivity.Instance;
			// The result arrives in MainActivity under PickImageId, which completes the task
			// source stored below.
			mainActivity.StartActivityForResult(
				Android.Content.Intent.CreateChooser(intent, "Select Picture"),
				MainActivity.PickImageId);

			// Save the TaskCompletionSource object as a MainActivity property
			MainActivity.Instance.PickImageTaskCompletionSource = new TaskCompletionSource<Stream>();

			// Return Task object
			return MainActivity.Instance.PickImageTaskCompletionSource.Task;
		}
	}
}
