/*
 * Effect that turns on uniform text auto-sizing, from 1 to 100 sp in 1 sp steps, on the text view
 * it is attached to.
 */
using System.ComponentModel;
using Android.OS;
using Android.Util;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using AndroidX.Core.Widget;

[assembly: Xamarin.Forms.ResolutionGroupName("Veldafen")]
[assembly: Xamarin.Forms.ExportEffect(typeof(Veldafen.Droid.Effects.TextResizeEffect), "TextResizeEffect")]

namespace Veldafen.Droid.Effects
{
	public class TextResizeEffect : PlatformEffect
	{
		protected override void OnAttached()
		{
		}

		protected override void OnDetached()
		{
		}

		/// <summary>
		/// Attaching does nothing, so sizing is set up only when a property of the element changes,
		/// and again on each later change. Devices older than Oreo use the AndroidX compat helper
		/// instead.
		/// </summary>
		protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
		{
			base.OnElementPropertyChanged(args);
		
			var textView = Control as TextView;

			if (textView != null)
			{
				if (Build.VERSION.SdkInt >= BuildVersionCodes.O) //Oreo and above
				{
					textView.SetAutoSizeTextTypeUniformWithConfiguration(1, 100, 1, (int)ComplexUnitType.Sp);
				}
				else
					TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(textView, 1, 100, 1, (int)ComplexUnitType.Sp);

			}
		}
	}
}
