/*
 * Reports when the user lets go of a slider of the custom released type. The renderer listens for
 * the native seek bar's stop-tracking event, writes the final position back to the element and
 * then calls its release hook.
 */
using System;
using Android.Content;
using Android.Hardware;
using Android.Widget;
using Veldafen.Models;
using Veldafen.Views;
using Veldafen.Views.CustomRenderers;
using Veldafen.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Widget.SeekBar;

[assembly: ExportRenderer(typeof(SliderReleasedSlider), typeof(Veldafen.Droid.CustomRenderers.SliderReleasedSliderDroid))]

namespace Veldafen.Droid.CustomRenderers
{
	public class SliderReleasedSliderDroid : SliderRenderer
	{
		private SliderReleasedSlider sliderReleasedSlider;

		public SliderReleasedSliderDroid(Context context) : base(context)
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Slider> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				sliderReleasedSlider = e.NewElement as SliderReleasedSlider;

				// Removing before adding keeps a single subscription when OnElementChanged runs
				// more than once for the same control.
				Control.StopTrackingTouch -= OnUserStoppedDraggingSlider;
				Control.StopTrackingTouch += OnUserStoppedDraggingSlider;
			}
		}

		private void OnUserStoppedDraggingSlider(object sender, StopTrackingTouchEventArgs e)
		{
			var selectedGroup = GetGroupFromBindingContext();

			var control = sender as SeekBar;
			if (control != null && sliderReleasedSlider != null)
			{
				// Progress is an int, so dividing by 10 truncates: a progress of 57 sets Value to
				// 5.
				sliderReleasedSlider.Value = control.Progress / 10;
				sliderReleasedSlider.OnSliderReleased();
			}
		}


		/// <summary>
		/// Returns the Group of a GroupCard binding context, or null when there is no binding
		/// context or it is of another type.
		/// </summary>
		private VeldafenGroup GetGroupFromBindingContext()
		{
			if (sliderReleasedSlider?.BindingContext == null)
			{
				return null;
			}

			var cell = sliderReleasedSlider.BindingContext as Veldafen.Views.UserControls.GroupCard;

			return cell?.Group;
		}
	}
}
