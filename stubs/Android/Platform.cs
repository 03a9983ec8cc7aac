// Stand-in for Xamarin.Forms.Platform.Android's activity and platform: FormsAppCompatActivity
// loads the Application; Platform follows which page is shown (modal included), sends the pages'
// Appearing/Disappearing, realizes the items of CollectionViews, and gives the shown elements
// their exported renderers and effects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.OS;
using Android.Widget;
using Stubs;
using Xamarin.Forms.Internals;
using AButton = Android.Widget.Button;
using AContext = Android.Content.Context;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>Makes the app current, puts the platform under its pages and starts it.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Platform.Current = new Platform(application);
            application.SendStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        /// <summary>The shown page (top modal, else MainPage) handles back first, as on Android.</summary>
        public override void OnBackPressed()
        {
            Page root = application?.NavigationProxy.ModalStack.LastOrDefault() ?? application?.MainPage;
            if (root != null && root.SendBackButtonPressed())
            {
                return;
            }

            base.OnBackPressed();
        }
    }

    public sealed class Platform
    {
        readonly Application application;
        readonly Dictionary<Element, IEffectControlProvider> attached = new Dictionary<Element, IEffectControlProvider>();
        readonly HashSet<object> watched = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<ItemsView, List<(object Item, View View)>> realized = new Dictionary<ItemsView, List<(object, View)>>();
        List<Page> shown = new List<Page>();
        bool refreshPosted;

        internal Platform(Application application)
        {
            this.application = application;
            application.PropertyChanged += (s, e) => ScheduleRefresh();
            // As Android's platform does, a pushed modal page appears before its push completes
            // (so before Prism's OnNavigatedTo).
            application.ModalPushed += (s, e) => Refresh();
            application.ModalPopped += (s, e) => ScheduleRefresh();
            application.DescendantAdded += (s, e) => ScheduleRefresh();
            application.DescendantRemoved += (s, e) => ScheduleRefresh();
            ScheduleRefresh();
        }

        internal static Platform Current { get; set; }

        /// <summary>The pages shown now, outermost first: the top modal (or MainPage) and the current page of each container in it.</summary>
        public static IReadOnlyList<Page> ShownPages => Current?.shown ?? new List<Page>();

        /// <summary>The exported renderer attached to the element, if any.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element) => Attached(element) as IVisualElementRenderer;

        /// <summary>The native control of the element's renderer, or of its effects when it has no renderer (null when it has neither).</summary>
        public static AView GetControl(VisualElement element) => (Attached(element) as INativeControlHolder)?.NativeControl;

        /// <summary>The renderer, or the host of the effects, attached to the element.</summary>
        static IEffectControlProvider Attached(VisualElement element)
        {
            IEffectControlProvider provider = null;
            Current?.attached.TryGetValue(element, out provider);
            return provider;
        }

        internal static void RegisterEffect(Effect effect, global::Android.Views.ViewGroup container, AView control)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(container);
                platformEffect.SetControl(control);
            }
        }

        void ScheduleRefresh()
        {
            if (refreshPosted)
            {
                return;
            }

            refreshPosted = true;
            MainThread.Post(Refresh);
        }

        void Refresh()
        {
            refreshPosted = false;
            var pages = new List<Page>();
            Page page = application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;
            while (page != null)
            {
                pages.Add(page);
                Watch(page);
                if (page is FlyoutPage flyout)
                {
                    if (flyout.Flyout != null)
                    {
                        pages.Add(flyout.Flyout);
                    }

                    page = flyout.Detail;
                }
                else
                {
                    page = (page as IPageContainer<Page>)?.CurrentPage;
                }
            }

            foreach (Page shownPage in pages)
            {
                shownPage.IsPlatformEnabled = true;
                Attach(shownPage);
            }

            foreach (Element gone in attached.Keys.Where(e => !InApp(e)).ToList())
            {
                Detach(gone);
            }

            for (int i = shown.Count - 1; i >= 0; i--)
            {
                if (!pages.Contains(shown[i]))
                {
                    shown[i].SendDisappearing();
                }
            }

            foreach (Page shownPage in pages)
            {
                shownPage.SendAppearing();
            }

            shown = pages;
        }

        /// <summary>Containers switch pages through properties: a change there shows another page.</summary>
        void Watch(Page page)
        {
            if ((page is IPageContainer<Page> || page is FlyoutPage) && watched.Add(page))
            {
                page.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail))
                    {
                        ScheduleRefresh();
                    }
                };
            }
        }

        /// <summary>Gives the element and its descendants (not other pages) renderers and effects.</summary>
        void Attach(Element element)
        {
            if (!attached.ContainsKey(element))
            {
                Type rendererType = element is VisualElement ? Registrar.Registered.GetHandlerTypeForObject(element) : null;
                if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
                {
                    var renderer = (IVisualElementRenderer)(rendererType.GetConstructor(new[] { typeof(AContext) }) != null
                        ? Activator.CreateInstance(rendererType, Forms.Context)
                        : Activator.CreateInstance(rendererType));
                    attached[element] = (IEffectControlProvider)renderer;
                    renderer.SetElement((VisualElement)element);
                }
                else
                {
                    var host = new EffectHost(element);
                    attached[element] = host;
                    element.EffectControlProvider = host;
                }
            }

            foreach (Element child in Children(element))
            {
                if (!(child is Page))
                {
                    Attach(child);
                }
            }
        }

        void Detach(Element element)
        {
            attached.Remove(element, out IEffectControlProvider provider);
            element.EffectControlProvider = null;
            (provider as IDisposable)?.Dispose();
        }

        bool InApp(Element element)
        {
            while (element.Parent != null)
            {
                element = element.Parent;
            }

            return element == application;
        }

        /// <summary>Logical children, plus a ListView's cells and a CollectionView's realized items.</summary>
        IEnumerable<Element> Children(Element element)
        {
            if (element is ItemsView itemsView)
            {
                Realize(itemsView);
            }

            // A ListView makes its cells when its items change, after the page is shown: those get theirs then.
            if (element is ListView cellsView && watched.Add(cellsView))
            {
                ((INotifyCollectionChanged)((ITemplatedItemsView<Cell>)cellsView).TemplatedItems).CollectionChanged += (s, e) => ScheduleRefresh();
            }

            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            return element is ListView listView ? children.Concat(Cells(listView)) : children;
        }

        /// <summary>The cells of a ListView as its adapter makes them: group header, then its rows.</summary>
        public static IEnumerable<Cell> Cells(ListView listView)
        {
            ITemplatedItemsList<Cell> items = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            if (!listView.IsGroupingEnabled)
            {
                return items.ToList();
            }

            var cells = new List<Cell>();
            for (int i = 0; i < items.Count; i++)
            {
                ITemplatedItemsList<Cell> group = items.GetGroup(i);
                cells.Add(group.HeaderContent);
                cells.AddRange(group);
            }

            return cells;
        }

        /// <summary>
        /// Builds a view for each item of an ItemsView through its ItemTemplate, with the item as
        /// BindingContext, as a logical child of the ItemsView (views of kept items are kept).
        /// </summary>
        void Realize(ItemsView itemsView)
        {
            if (watched.Add(itemsView))
            {
                itemsView.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName || e.PropertyName == ItemsView.ItemTemplateProperty.PropertyName)
                    {
                        ScheduleRefresh();
                    }
                };
            }

            if (itemsView.ItemsSource is INotifyCollectionChanged observable && watched.Add(observable))
            {
                observable.CollectionChanged += (s, e) => ScheduleRefresh();
            }

            List<object> items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            realized.TryGetValue(itemsView, out List<(object Item, View View)> old);
            old = old ?? new List<(object, View)>();
            bool headerShown = !(itemsView is StructuredItemsView shownHeader && shownHeader.Header is View headerView) || headerView.Parent == itemsView;
            if (headerShown && old.Select(o => o.Item).SequenceEqual(items) && old.All(o => o.View.Parent == itemsView))
            {
                return;
            }

            var views = new List<(object Item, View View)>();
            foreach (object item in items)
            {
                int index = old.FindIndex(o => Equals(o.Item, item));
                if (index >= 0)
                {
                    views.Add(old[index]);
                    old.RemoveAt(index);
                    continue;
                }

                DataTemplate template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                views.Add((item, view));
            }

            foreach ((object _, View view) in old)
            {
                itemsView.RemoveLogicalChild(view);
            }

            // A header view is shown above the items, in the items view's binding context.
            if (itemsView is StructuredItemsView structured && structured.Header is View header)
            {
                itemsView.RemoveLogicalChild(header);
                itemsView.AddLogicalChild(header);
            }

            foreach ((object _, View view) in views)
            {
                itemsView.RemoveLogicalChild(view);
                itemsView.AddLogicalChild(view);
            }

            realized[itemsView] = views;
        }

        /// <summary>Effects of an element without an exported renderer get a plain native view.</summary>
        sealed class EffectHost : IEffectControlProvider, INativeControlHolder
        {
            readonly Element element;
            AView control;

            public EffectHost(Element element) => this.element = element;

            public AView NativeControl => control;

            public void RegisterEffect(Effect effect)
            {
                control = control ?? CreateControl(element, Forms.Context);
                Platform.RegisterEffect(effect, null, control);
            }

            static AView CreateControl(Element element, AContext context)
            {
                switch (element)
                {
                    case Label _:
                        return new TextView(context);
                    case InputView _:
                        return new EditText(context);
                    case Button _:
                        return new AButton(context);
                    case Slider _:
                        return new SeekBar(context);
                    default:
                        return new global::Android.Views.ViewGroup(context);
                }
            }
        }
    }
}
