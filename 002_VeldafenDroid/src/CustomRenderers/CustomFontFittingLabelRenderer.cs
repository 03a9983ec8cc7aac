/*
 * Makes labels of the custom font-fitting type grow or shrink their text to fill their bounds,
 * using Android's built-in uniform auto-sizing with default limits.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Veldafen.Views.CustomRenderers.CustomFontFittingLabel), typeof(Veldafen.Droid.CustomRenderers.CustomFontFittingLabelRenderer))]

namespace Veldafen.Droid.CustomRenderers
{
	public class CustomFontFittingLabelRenderer : LabelRenderer
	{
		public CustomFontFittingLabelRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
		{
			base.OnElementChanged(e);

			// The auto-size call exists only on API 26 (Oreo) and later, so on older versions the
			// label keeps its fixed font size.
			if (Control != null && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
				Control.SetAutoSizeTextTypeWithDefaults(AutoSizeTextType.Uniform);
		}
	}
}
