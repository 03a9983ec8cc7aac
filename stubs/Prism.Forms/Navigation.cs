// Stand-in for Prism.Navigation: navigation by URI ("NavigationPage/MainPage", "/Tabs?selectedTab=X",
// plain page names) over Xamarin.Forms NavigationPage and modal pages, with the view models'
// lifecycle calls (Initialize, OnNavigatedFrom, OnNavigatedTo, Destroy) and tab activation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        /// <summary>
        /// Navigates along the URI's segments. A leading "/" replaces the whole page tree. A plain
        /// name is pushed onto the current NavigationPage, or shown modally when
        /// <paramref name="useModalNavigation"/> is true or there is no NavigationPage.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation = null, bool animated = true);

        /// <summary>As NavigateAsync(string, ...); an absolute URI (scheme:///path) replaces the page tree.</summary>
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
    }

    public static class INavigationServiceExtensions
    {
        /// <summary>The page path up to the service's page, e.g. "/NavigationPage/MainPage/SettingsPage".</summary>
        public static string GetNavigationUriPath(this INavigationService navigationService)
        {
            return ((PageNavigationService)navigationService).GetNavigationUriPath();
        }
    }

    /// <summary>
    /// Navigation relative to one page (the one whose view model received it) or, when built by the
    /// container outside a page, relative to the application's current top page.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        internal const string SelectedTabKey = "selectedTab";

        readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>The page this service navigates from; null for the current top page.</summary>
        internal Page Page { get; set; }

        /// <summary>The app this service was built in: an app left running (a test's) never navigates the next one.</summary>
        Application App { get; } = Application.Current;

        IReadOnlyList<Page> ModalStack => App?.MainPage?.Navigation.ModalStack ?? new List<Page>();

        /// <summary>True while this service pops a page itself (not the device's back key).</summary>
        static bool _servicePops;

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation = null, bool animated = true)
        {
            return Run(() => Navigate(name, parameters, useModalNavigation, animated));
        }

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            string path = uri.IsAbsoluteUri ? "/" + uri.PathAndQuery.TrimStart('/') : uri.OriginalString;
            return NavigateAsync(path, parameters, useModalNavigation, animated);
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation = null, bool animated = true)
        {
            return Run(() => GoBack(parameters ?? new NavigationParameters(), useModalNavigation, animated));
        }

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            return Run(() => GoBackToRoot(parameters ?? new NavigationParameters()));
        }

        /// <summary>Runs one navigation; a failure becomes the result (and is written to stderr).</summary>
        static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Navigation failed: " + ex);
                return new NavigationResult { Exception = ex };
            }
        }

        /// <summary>
        /// Prism first asks the current page and its view model through IConfirmNavigation or
        /// IConfirmNavigationAsync, and cancels the navigation when they refuse; this stub
        /// navigates without asking.
        /// </summary>
        async Task Navigate(string path, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            bool absolute = path.StartsWith("/");
            var pages = new List<(Page Page, INavigationParameters Parameters)>();
            foreach (string segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                int query = segment.IndexOf('?');
                // Prism also adds the navigation mode (new or back) to the parameters, which
                // GetNavigationMode reads; this stub adds no such entry, here or when going back.
                var segmentParameters = new NavigationParameters(query < 0 ? "" : segment.Substring(query));
                foreach (KeyValuePair<string, object> entry in parameters ?? new NavigationParameters())
                {
                    segmentParameters.Add(entry.Key, entry.Value);
                }

                // Each segment is taken as a registered page name, so a ".." segment, which Prism
                // reads as a step back, ends in KeyNotFoundException here.
                Page page = CreatePage(query < 0 ? segment : segment.Substring(0, query), segmentParameters);
                // Only IInitialize is called; Prism also awaits IInitializeAsync on the page and
                // its view model.
                Invoke<IInitialize>(page, p => p.Initialize(segmentParameters));
                pages.Add((page, segmentParameters));
            }

            if (pages.Count == 0)
            {
                throw new ArgumentException("Empty navigation path.", nameof(path));
            }

            // The pages after a NavigationPage form its stack.
            if (pages[0].Page is NavigationPage first)
            {
                WatchBackKey(first);
                foreach ((Page page, INavigationParameters _) in pages.Skip(1))
                {
                    await first.PushAsync(page, false);
                }
            }

            // An absolute path (or the first page) replaces the main page and closes the modal pages.
            Page covered = ModalStack.LastOrDefault() ?? App.MainPage;
            List<Page> replaced = new List<Page>();
            if (absolute || App.MainPage == null)
            {
                replaced = ModalStack.Reverse().Append(App.MainPage).Where(p => p != null).ToList();
                while (ModalStack.Count > 0)
                {
                    await App.MainPage.Navigation.PopModalAsync(false);
                }

                App.MainPage = pages[0].Page;
            }
            else
            {
                // Only the useModalNavigation argument chooses a modal push; Prism also reads
                // useModalNavigation=true from a segment's query, which GetNavigationUriPath
                // writes, but Navigate does not read it.
                covered = await Push(pages[0].Page, useModalNavigation, animated);
            }

            if (!(pages[0].Page is NavigationPage))
            {
                for (int i = 1; i < pages.Count; i++)
                {
                    await Push(pages[i].Page, useModalNavigation, animated, pages[i - 1].Page);
                }
            }

            if (covered != null)
            {
                Invoke<INavigatedAware>(covered, p => p.OnNavigatedFrom(pages[pages.Count - 1].Parameters));
            }

            replaced.ForEach(Destroy);
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach ((Page page, INavigationParameters segmentParameters) in pages)
            {
                Invoke<INavigatedAware>(page, p => p.OnNavigatedTo(segmentParameters), seen);
            }
        }

        /// <summary>Pushes onto the NavigationPage of the origin page, or modally; returns the page covered.</summary>
        async Task<Page> Push(Page page, bool? useModalNavigation, bool animated, Page origin = null)
        {
            NavigationPage navigationPage = FindNavigationPage(origin ?? CurrentPage());
            if (useModalNavigation == true || navigationPage == null || page is NavigationPage)
            {
                Page top = ModalStack.LastOrDefault() ?? App.MainPage;
                await App.MainPage.Navigation.PushModalAsync(page, animated);
                return top;
            }

            Page previous = navigationPage.CurrentPage;
            WatchBackKey(navigationPage);
            await navigationPage.PushAsync(page, animated);
            return previous;
        }

        /// <summary>
        /// Going back here asks no IConfirmNavigation first, unlike Prism.
        /// </summary>
        async Task GoBack(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            NavigationPage navigationPage = FindNavigationPage(CurrentPage());
            Page popped;
            Page returnedTo;
            if (useModalNavigation != true && navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                _servicePops = true;
                try
                {
                    popped = await navigationPage.PopAsync(animated);
                }
                finally
                {
                    _servicePops = false;
                }
                returnedTo = navigationPage.CurrentPage;
            }
            else if (ModalStack.Count > 0)
            {
                popped = await App.MainPage.Navigation.PopModalAsync(animated);
                returnedTo = ModalStack.LastOrDefault() ?? App.MainPage;
            }
            else
            {
                throw new InvalidOperationException("There is no page to go back to.");
            }

            Invoke<INavigatedAware>(popped, p => p.OnNavigatedFrom(parameters));
            Destroy(popped);
            Invoke<INavigatedAware>(returnedTo, p => p.OnNavigatedTo(parameters));
        }

        async Task GoBackToRoot(INavigationParameters parameters)
        {
            NavigationPage navigationPage = FindNavigationPage(CurrentPage())
                ?? throw new InvalidOperationException("GoBackToRootAsync needs a NavigationPage.");
            List<Page> popped = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
            await navigationPage.PopToRootAsync(false);
            foreach (Page page in popped)
            {
                Invoke<INavigatedAware>(page, p => p.OnNavigatedFrom(parameters));
                Destroy(page);
            }

            Invoke<INavigatedAware>(navigationPage.RootPage, p => p.OnNavigatedTo(parameters));
        }

        /// <summary>
        /// A page the device's back key pops gets the lifecycle calls of a GoBack, as Prism's
        /// NavigationPageSystemGoBackBehavior gives them: OnNavigatedFrom, OnNavigatedTo of the page
        /// returned to, then Destroy.
        /// </summary>
        static void WatchBackKey(NavigationPage navigationPage)
        {
            navigationPage.Popped -= OnBackKeyPopped;
            navigationPage.Popped += OnBackKeyPopped;
        }

        static void OnBackKeyPopped(object sender, NavigationEventArgs e)
        {
            if (_servicePops)
            {
                return;
            }

            var parameters = new NavigationParameters();
            Invoke<INavigatedAware>(e.Page, p => p.OnNavigatedFrom(parameters));
            Invoke<INavigatedAware>(((NavigationPage)sender).CurrentPage, p => p.OnNavigatedTo(parameters));
            Destroy(e.Page);
        }

        /// <summary>Creates a registered page through the container and gives it (and its tabs) view models.</summary>
        Page CreatePage(string name, INavigationParameters parameters)
        {
            // Pages are found only by their type name; Prism resolves a page from its container
            // under the name it was registered with, which may differ from the type name.
            if (!ViewModelLocator.Views.TryGetValue(name, out Type type) || !typeof(Page).IsAssignableFrom(type))
            {
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            }

            // A NavigationPage's root comes from the next segment, not from the container.
            Page page = typeof(NavigationPage).IsAssignableFrom(type) ? (Page)Activator.CreateInstance(type) : (Page)_container.Resolve(type);
            ViewModelLocator.EnsureViewModel(page);
            if (page is TabbedPage tabbedPage)
            {
                foreach (Page child in tabbedPage.Children)
                {
                    ViewModelLocator.EnsureViewModel(child is NavigationPage tabNavigation && tabNavigation.RootPage != null ? tabNavigation.RootPage : child);
                }

                TrackActiveTab(tabbedPage);
                // Only selectedTab is read; Prism also accepts createTab parameters that add tabs
                // to the page, which have no effect here.
                string selectedTab = parameters.GetValue<string>(SelectedTabKey);
                Page selected = tabbedPage.Children.FirstOrDefault(c => c.GetType().Name == selectedTab
                    || (c is NavigationPage n && n.RootPage?.GetType().Name == selectedTab));
                if (selected != null)
                {
                    tabbedPage.CurrentPage = selected;
                }
            }

            return page;
        }

        /// <summary>IActiveAware follows the selected tab, and the tabbed page appearing or disappearing.</summary>
        static void TrackActiveTab(TabbedPage tabbedPage)
        {
            Page active = null;
            tabbedPage.CurrentPageChanged += (s, e) =>
            {
                SetIsActive(active, false);
                active = tabbedPage.CurrentPage;
                SetIsActive(active, true);
            };
            tabbedPage.Appearing += (s, e) =>
            {
                active ??= tabbedPage.CurrentPage;
                SetIsActive(active, true);
            };
            tabbedPage.Disappearing += (s, e) => SetIsActive(active, false);
        }

        static void SetIsActive(Page page, bool isActive)
        {
            if (page != null)
            {
                Invoke<IActiveAware>(page, a => a.IsActive = isActive);
            }
        }

        /// <summary>The page this service works from: its own page while that is shown, else the top page.</summary>
        Page CurrentPage()
        {
            if (Page != null && IsShown(Page))
            {
                return Page;
            }

            return TopPage(App);
        }

        /// <summary>The page the user sees: the top modal page or the main page, down through stacks and tabs.</summary>
        internal static Page TopPage(Application app)
        {
            Page page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            for (Page child = page == null ? null : ChildOf(page); child != null; child = ChildOf(page))
            {
                page = child;
            }

            return page;
        }

        bool IsShown(Page page)
        {
            Element root = page;
            while (root.Parent is Page parent)
            {
                root = parent;
            }

            return root == App.MainPage || ModalStack.Contains(root);
        }

        static NavigationPage FindNavigationPage(Element element)
        {
            while (element != null && !(element is NavigationPage))
            {
                element = element.Parent;
            }

            return (NavigationPage)element;
        }

        /// <summary>Calls the action on the page, its own view model, and those of its current child pages, each once.</summary>
        static void Invoke<T>(Page page, Action<T> action, HashSet<object> seen = null) where T : class
        {
            seen ??= new HashSet<object>(ReferenceEqualityComparer.Instance);
            for (Page current = page; current != null; current = ChildOf(current))
            {
                // A context inherited from the parent page belongs to that page.
                object viewModel = current.BindingContext == (current.Parent as Page)?.BindingContext ? null : current.BindingContext;
                foreach (object target in new[] { current, viewModel })
                {
                    if (target is T aware && seen.Add(target))
                    {
                        action(aware);
                    }
                }
            }
        }

        static Page ChildOf(Page page)
        {
            return page switch
            {
                NavigationPage navigationPage => navigationPage.CurrentPage,
                TabbedPage tabbedPage => tabbedPage.CurrentPage,
                FlyoutPage flyoutPage => flyoutPage.Detail,
                _ => null,
            };
        }

        /// <summary>Calls Destroy on every page under this one (stacks and tabs included) and its view model.</summary>
        static void Destroy(Page page)
        {
            Destroy(page, new HashSet<object>(ReferenceEqualityComparer.Instance));
        }

        static void Destroy(Page page, HashSet<object> seen)
        {
            IEnumerable<Page> children = page switch
            {
                NavigationPage navigationPage => navigationPage.Navigation.NavigationStack.Reverse(),
                MultiPage<Page> multiPage => multiPage.Children,
                FlyoutPage flyoutPage => new[] { flyoutPage.Detail, flyoutPage.Flyout },
                _ => Enumerable.Empty<Page>(),
            };
            foreach (Page child in children.Where(c => c != null).ToList())
            {
                Destroy(child, seen);
            }

            foreach (object target in new[] { page, page.BindingContext })
            {
                if (target is IDestructible destructible && seen.Add(target))
                {
                    destructible.Destroy();
                }
            }
        }

        internal string GetNavigationUriPath()
        {
            var segments = new List<(Page Page, string Name)>();
            AddPath(segments, App.MainPage, false);
            foreach (Page modal in ModalStack)
            {
                AddPath(segments, modal, true);
            }

            if (Page != null)
            {
                int last = segments.FindLastIndex(s => IsSelfOrAncestor(s.Page, Page));
                segments = segments.Take(last + 1).ToList();
            }

            return "/" + string.Join("/", segments.Select(s => s.Name));
        }

        static void AddPath(List<(Page, string)> segments, Page page, bool modal)
        {
            if (page == null)
            {
                return;
            }

            string name = page.GetType().Name;
            Page tab = (page as TabbedPage)?.CurrentPage;
            if (tab != null)
            {
                name += "?" + SelectedTabKey + "=" + ((tab as NavigationPage)?.RootPage ?? tab).GetType().Name;
            }

            if (modal)
            {
                name += (name.Contains('?') ? "&" : "?") + "useModalNavigation=true";
            }

            segments.Add((page, name));
            NavigationPage stack = page as NavigationPage ?? tab as NavigationPage;
            foreach (Page child in stack?.Navigation.NavigationStack.Skip(page is NavigationPage ? 0 : 1) ?? Enumerable.Empty<Page>())
            {
                AddPath(segments, child, false);
            }
        }

        static bool IsSelfOrAncestor(Element candidate, Element element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element == candidate)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
