/*
 * Gives a custom button separate press and release callbacks by hooking the native view's raw
 * touch stream instead of its click event.
 */
using System;
using Android.Content;
using Android.Views;
using Veldafen.Views.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TouchUpDownButton), typeof(Veldafen.Droid.CustomRenderers.TouchUpDownButtonRenderer))]

namespace Veldafen.Droid.CustomRenderers
{
	public class TouchUpDownButtonRenderer : ButtonRenderer
	{
		private TouchUpDownButton nativeButton;
		/// <summary>
		/// Set once the touch handler is attached, so a renderer reused for a new element never
		/// adds a second handler. The handler reads nativeButton, which each element change
		/// updates.
		/// </summary>
		private bool touchHooked;

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
		{
			base.OnElementChanged(e);

			nativeButton = e.NewElement as TouchUpDownButton;

			var view = this.Control;
			if (view == null || touchHooked)
				return;
			touchHooked = true;
			// Down calls OnPressed and Up or Cancel calls OnReleased. Other actions are ignored.
			view.Touch += (object sender, Android.Views.View.TouchEventArgs args) =>
			{
				if (args.Event.Action == MotionEventActions.Down)
				{
					nativeButton?.OnPressed();
					return;
				}

				if (args.Event.Action == MotionEventActions.Up || args.Event.Action == MotionEventActions.Cancel)
				{
					nativeButton?.OnReleased();
				}
			};
		}
	}
}
