using System.Linq;
using Android.Views;
using Veldafen.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Veldafen.Droid.Effects.TouchEffectDroid), "TouchEffect")]

namespace Veldafen.Droid.Effects
{
	/// <summary>
	/// The Android side of TouchEffect: each touch on the element's view goes to the shared effect's
	/// OnTouchAction, its location in the element's units. A view that takes the finger down keeps
	/// the touch until it is lifted, as Capture asks.
	/// </summary>
	public class TouchEffectDroid : PlatformEffect
	{
		Android.Views.View _view;
		TouchEffect _touchEffect;
		float _density;

		protected override void OnAttached()
		{
			_view = Control ?? Container;
			_touchEffect = Element.Effects.OfType<TouchEffect>().FirstOrDefault();
			if (_view != null && _touchEffect != null)
			{
				_density = _view.Context.Resources.DisplayMetrics.Density;
				_view.Touch += OnTouch;
			}
		}

		protected override void OnDetached()
		{
			if (_view != null)
			{
				_view.Touch -= OnTouch;
			}
		}

		void OnTouch(object sender, Android.Views.View.TouchEventArgs args)
		{
			MotionEvent motionEvent = args.Event;
			var location = new Point(motionEvent.GetX() / _density, motionEvent.GetY() / _density);
			switch (motionEvent.ActionMasked)
			{
				case MotionEventActions.Down:
					Report(motionEvent, TouchActionType.Pressed, location, true);
					break;
				case MotionEventActions.Move:
					Report(motionEvent, TouchActionType.Moved, location, true);
					break;
				case MotionEventActions.Up:
					Report(motionEvent, TouchActionType.Released, location, false);
					break;
				case MotionEventActions.Cancel:
					Report(motionEvent, TouchActionType.Cancelled, location, false);
					break;
			}
		}

		void Report(MotionEvent motionEvent, TouchActionType type, Point location, bool isInContact)
		{
			_touchEffect.OnTouchAction(Element, new TouchActionEventArgs(motionEvent.GetPointerId(motionEvent.ActionIndex), type, location, isInContact));
		}
	}
}
