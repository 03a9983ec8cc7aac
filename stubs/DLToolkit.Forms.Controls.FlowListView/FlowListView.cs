// Stand-in for DLToolkit.Forms.Controls.FlowListView: a ListView that shows FlowItemsSource in rows
// of FlowColumnCount items, each item's view built from FlowColumnTemplate; tapping an item's view
// runs FlowItemTappedCommand with the item.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1, propertyChanged: OnFlowLayoutChanged);

        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null, propertyChanged: OnFlowItemsSourceChanged);

        public static readonly BindableProperty FlowItemTappedCommandProperty =
            BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView), null);

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null, propertyChanged: OnFlowLayoutChanged);

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
        }

        /// <summary>Items in a row.</summary>
        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        /// <summary>The items; a collection that notifies its changes is followed.</summary>
        public IList FlowItemsSource
        {
            get => (IList)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        /// <summary>Run with the tapped item.</summary>
        public ICommand FlowItemTappedCommand
        {
            get => (ICommand)GetValue(FlowItemTappedCommandProperty);
            set => SetValue(FlowItemTappedCommandProperty, value);
        }

        /// <summary>The view of one item (a DataTemplate or a DataTemplateSelector).</summary>
        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        /// <summary>
        /// Tapping an item only runs FlowItemTappedCommand here; the library's FlowListView also
        /// raises its FlowItemTapped event and sets FlowLastTappedItem, neither of which this stub
        /// has.
        /// </summary>
        internal void OnItemTapped(object item)
        {
            var command = FlowItemTappedCommand;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }

        private static void OnFlowItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (FlowListView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= listView.OnFlowItemsChanged;
            }

            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += listView.OnFlowItemsChanged;
            }

            listView.BuildRows();
        }

        private static void OnFlowLayoutChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FlowListView)bindable).BuildRows();
        }

        private void OnFlowItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildRows();
        }

        /// <summary>Splits FlowItemsSource into rows of FlowColumnCount items: the ListView's items.</summary>
        private void BuildRows()
        {
            var items = FlowItemsSource;
            if (items == null)
            {
                ItemsSource = null;
                return;
            }

            var columns = FlowColumnCount < 1 ? 1 : FlowColumnCount;
            var all = items.Cast<object>().ToList();
            var rows = new List<IList<object>>();
            for (var start = 0; start < all.Count; start += columns)
            {
                rows.Add(all.Skip(start).Take(columns).ToList());
            }

            ItemsSource = rows;
        }
    }

    /// <summary>One row: a grid of FlowColumnCount columns holding the row's item views.</summary>
    internal class FlowRowCell : ViewCell
    {
        private readonly FlowListView _listView;

        public FlowRowCell(FlowListView listView)
        {
            _listView = listView;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var row = BindingContext as IList<object>;
            var columns = _listView.FlowColumnCount < 1 ? 1 : _listView.FlowColumnCount;
            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            for (var column = 0; column < columns; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            for (var column = 0; row != null && column < row.Count; column++)
            {
                var itemView = CreateItemView(row[column]);
                if (itemView != null)
                {
                    Grid.SetColumn(itemView, column);
                    grid.Children.Add(itemView);
                }
            }

            View = grid;
        }

        private View CreateItemView(object item)
        {
            var template = _listView.FlowColumnTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, _listView);
            }

            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view == null)
            {
                return null;
            }

            view.BindingContext = item;
            view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => _listView.OnItemTapped(item)) });
            return view;
        }
    }
}
