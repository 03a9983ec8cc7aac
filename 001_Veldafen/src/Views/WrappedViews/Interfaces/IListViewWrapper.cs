/*
 * Wraps a Xamarin.Forms list view, exposing its items source and scrolling to an item.
 */
using System.Collections;

using Xamarin.Forms;

namespace Veldafen.Views.WrappedViews.Interfaces
{
    public interface IListViewWrapper
    {
        IEnumerable ItemsSource { get; }

        void ScrollTo(object item, ScrollToPosition position, bool animated);
    }
}
