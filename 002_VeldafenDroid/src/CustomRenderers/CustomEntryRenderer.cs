/*
 * Restyles every Xamarin.Forms Entry on Android, because the renderer is exported for the base
 * Entry type. The native edit text gets a transparent background, no padding, white hint text and
 * a multi-line input flag.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Xamarin.Forms.Platform.Android;
using CustomRenderer = Veldafen.Droid.CustomRenderers.CustomEntryRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(CustomRenderer))]

namespace Veldafen.Droid.CustomRenderers
{
	public class CustomEntryRenderer : EntryRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
		{
			base.OnElementChanged(e);

			if (Control == null)
			{
				return;
			}

			// A plain transparent drawable replaces the platform's default edit-text background.
			GradientDrawable gradientDrawable = new GradientDrawable();
			gradientDrawable.SetColor(Color.Transparent);

			Control.SetBackground(gradientDrawable);
			Control.SetRawInputType(InputTypes.TextFlagMultiLine);
			Control.SetHintTextColor(ColorStateList.ValueOf(
				Android.Graphics.Color.White));
			Control.SetPadding(0, 0, 0, 0);
		}
	}
}
