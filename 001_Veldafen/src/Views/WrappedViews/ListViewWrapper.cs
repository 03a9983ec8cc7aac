/*
 * Exposes a Xamarin.Forms ListView through IListViewWrapper, passing item-source reads and scroll
 * requests straight to the wrapped view.
 */
using System.Collections;
using Veldafen.Views.WrappedViews.Interfaces;
using Xamarin.Forms;

namespace Veldafen.Views.WrappedViews
{
    public class ListViewWrapper : IListViewWrapper
    {
        private readonly ListView _listView;
        public ListViewWrapper(ListView listView)
        {
            _listView = listView;
        }
        
        /// <summary>
        /// Read on every access, so later changes to the list's ItemsSource show through.
        /// </summary>
        public IEnumerable ItemsSource => _listView.ItemsSource;

        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            _listView.ScrollTo(item, position, animated);
        }
    }
}
