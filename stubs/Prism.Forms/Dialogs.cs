// Stand-in for Prism.Services.Dialogs: dialogs are registered views shown over the current
// ContentPage (the page's content and the dialog share one Grid), closed when their view model
// asks and allows it, with the result handed to the caller's callback.
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs.Xaml;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }

        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    /// <summary>
    /// This stub has only the empty constructor. Prism's DialogParameters also has one that reads a
    /// query string.
    /// </summary>
    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        Exception Exception { get; }
    }

    public class DialogResult : IDialogResult
    {
        public IDialogParameters Parameters { get; set; }

        public Exception Exception { get; set; }
    }

    public interface IDialogAware
    {
        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);

        /// <summary>Raised by the view model to close the dialog; null parameters become empty ones.</summary>
        event Action<IDialogParameters> RequestClose;
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name)
        {
            dialogService.ShowDialog(name, null, null);
        }

        public static void ShowDialog(this IDialogService dialogService, string name, IDialogParameters parameters)
        {
            dialogService.ShowDialog(name, parameters, null);
        }

        public static void ShowDialog(this IDialogService dialogService, string name, Action<IDialogResult> callback)
        {
            dialogService.ShowDialog(name, null, callback);
        }
    }

    public class DialogService : IDialogService
    {
        readonly IContainerProvider _container;

        /// <summary>The app this service was built in; its dialogs show on that app's top page.</summary>
        readonly Application _app = Application.Current;

        public DialogService(IContainerProvider container)
        {
            _container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            try
            {
                // This stub finds a dialog only under its view's type name. Prism resolves it
                // under the name given at registration, which may differ.
                if (!ViewModelLocator.Views.TryGetValue(name, out Type type) || !typeof(View).IsAssignableFrom(type))
                {
                    throw new KeyNotFoundException($"No dialog is registered as '{name}'.");
                }

                var view = (View)_container.Resolve(type);
                ViewModelLocator.EnsureViewModel(view);
                var dialogAware = view.BindingContext as IDialogAware
                    ?? throw new InvalidOperationException($"The view model of dialog '{name}' does not implement IDialogAware.");
                var page = PageNavigationService.TopPage(_app) as ContentPage
                    ?? throw new InvalidOperationException("A dialog is shown over a ContentPage, and none is shown.");
                Show(page, view, dialogAware, callback);
                dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Dialog failed: " + ex);
                callback?.Invoke(new DialogResult { Parameters = new DialogParameters(), Exception = ex });
            }
        }

        /// <summary>Puts the page's content, a dimming background and the dialog into one Grid on the page.</summary>
        static void Show(ContentPage page, View view, IDialogAware dialogAware, Action<IDialogResult> callback)
        {
            View content = page.Content;
            var background = new BoxView { BackgroundColor = Color.Black, Opacity = 0.5 };
            var overlay = new Grid();
            page.Content = overlay;
            if (content != null)
            {
                overlay.Children.Add(content);
            }

            overlay.Children.Add(background);
            overlay.Children.Add(view);

            view.HorizontalOptions = LayoutOptions.Center;
            view.VerticalOptions = LayoutOptions.Center;
            overlay.SizeChanged += (s, e) => ApplyRelativeSize(overlay, view);
            ApplyRelativeSize(overlay, view);

            Action<IDialogParameters> requestClose = null;
            requestClose = parameters =>
            {
                if (!dialogAware.CanCloseDialog())
                {
                    return;
                }

                dialogAware.RequestClose -= requestClose;
                overlay.Children.Clear();
                page.Content = content;
                dialogAware.OnDialogClosed();
                callback?.Invoke(new DialogResult { Parameters = parameters ?? new DialogParameters() });
            };
            dialogAware.RequestClose += requestClose;

            if (DialogLayout.GetCloseOnBackgroundTapped(view))
            {
                background.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => requestClose(null)) });
            }
        }

        static void ApplyRelativeSize(Grid overlay, View view)
        {
            double width = DialogLayout.GetRelativeWidthRequest(view);
            double height = DialogLayout.GetRelativeHeightRequest(view);
            if (width > 0 && overlay.Width > 0)
            {
                view.WidthRequest = overlay.Width * width;
            }

            if (height > 0 && overlay.Height > 0)
            {
                view.HeightRequest = overlay.Height * height;
            }
        }
    }
}

namespace Prism.Services.Dialogs.Xaml
{
    /// <summary>Attached properties a dialog's root view sets to size itself and to close on a background tap.</summary>
    public static class DialogLayout
    {
        public static readonly BindableProperty CloseOnBackgroundTappedProperty =
            BindableProperty.CreateAttached("CloseOnBackgroundTapped", typeof(bool), typeof(DialogLayout), false);

        /// <summary>The dialog's width as a share of the page's (0 to 1); 0 leaves it to the view.</summary>
        public static readonly BindableProperty RelativeWidthRequestProperty =
            BindableProperty.CreateAttached("RelativeWidthRequest", typeof(double), typeof(DialogLayout), 0.0);

        /// <summary>The dialog's height as a share of the page's (0 to 1); 0 leaves it to the view.</summary>
        public static readonly BindableProperty RelativeHeightRequestProperty =
            BindableProperty.CreateAttached("RelativeHeightRequest", typeof(double), typeof(DialogLayout), 0.0);

        public static bool GetCloseOnBackgroundTapped(BindableObject view) => (bool)view.GetValue(CloseOnBackgroundTappedProperty);

        public static void SetCloseOnBackgroundTapped(BindableObject view, bool value) => view.SetValue(CloseOnBackgroundTappedProperty, value);

        public static double GetRelativeWidthRequest(BindableObject view) => (double)view.GetValue(RelativeWidthRequestProperty);

        public static void SetRelativeWidthRequest(BindableObject view, double value) => view.SetValue(RelativeWidthRequestProperty, value);

        public static double GetRelativeHeightRequest(BindableObject view) => (double)view.GetValue(RelativeHeightRequestProperty);

        public static void SetRelativeHeightRequest(BindableObject view, double value) => view.SetValue(RelativeHeightRequestProperty, value);
    }
}
