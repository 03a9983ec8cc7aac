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
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
		{
			base.OnElementChanged(e);

			TouchUpDownButton nativeButton = e.NewElement as TouchUpDownButton;

			var view = this.Control;
			// Down calls OnPressed and Up calls OnReleased. Other actions are ignored.
			view.Touch += (object sender, Android.Views.View.TouchEventArgs args) =>
			{
				if (args.Event.Action == MotionEventActions.Down)
				{
					nativeButton.OnPressed();
					return;
				}

				if (args.Event.Action == MotionEventActions.Up)
				{
					nativeButton.OnReleased();
				}
			};
		}
	}
}
