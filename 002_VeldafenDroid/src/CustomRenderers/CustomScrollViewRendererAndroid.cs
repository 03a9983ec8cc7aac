/*
 * Lets a custom scroll view switch scrolling on and off. The renderer copies the element's
 * IsScrollingEnabled into a field when the element is attached and on every later change, and the
 * touch-intercept override checks that field.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Veldafen.Views.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomScrollView), typeof(Veldafen.Droid.CustomRenderers.CustomScrollViewRendererAndroid))]

namespace Veldafen.Droid.CustomRenderers
{
	public class CustomScrollViewRendererAndroid : ScrollViewRenderer
	{
		/// <summary>
		/// Starts false, so a scroll view that is not a CustomScrollView never intercepts touches.
		/// </summary>
		bool _isScrollingEnabled;

		protected override void OnElementChanged(VisualElementChangedEventArgs e)
		{
			base.OnElementChanged(e);

			if (e.NewElement == null)
				return;

			CustomScrollView customScrollView = e.NewElement as CustomScrollView;
			if (customScrollView == null)
				return;

			customScrollView.PropertyChanged += CustomScrollView_PropertyChanged;

			_isScrollingEnabled = customScrollView.IsScrollingEnabled;
		}

		void CustomScrollView_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "IsScrollingEnabled")
				return;

			CustomScrollView customScrollVeiw = sender as CustomScrollView;
			if (customScrollVeiw == null)
				return;

			_isScrollingEnabled = customScrollVeiw.IsScrollingEnabled;
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			// Returning false keeps the scroll view from taking over a drag from its children.
			// Touches that reach it directly still go to the base handler.
			if (_isScrollingEnabled)
				return base.OnInterceptTouchEvent(ev);

			return false;
		}
	}
}
