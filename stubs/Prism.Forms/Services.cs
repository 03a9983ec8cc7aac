// Stand-in for Prism.Services and Prism.AppModel: page dialogs (alerts and action sheets shown
// through the current Xamarin.Forms page, so the platform sees them) and the device service.
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.AppModel
{
    public enum RuntimePlatform
    {
        Unknown,
        Android,
        iOS,
    }
}

namespace Prism.Services
{
    /// <summary>
    /// Prism also declares a DisplayActionSheetAsync that takes cancel, destroy and other button
    /// texts and returns the chosen text. This stub has only the button overload.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        /// <summary>Shows the buttons as an action sheet and runs the action of the one chosen.</summary>
        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);
    }

    public interface IActionSheetButton
    {
        string Text { get; }

        bool IsCancel { get; }

        bool IsDestroy { get; }

        void PressButton();
    }

    public class ActionSheetButton : IActionSheetButton
    {
        Action _action;

        public string Text { get; private set; }

        public bool IsCancel { get; private set; }

        public bool IsDestroy { get; private set; }

        /// <summary>
        /// Prism also offers CreateCancelButton and CreateDestroyButton. This stub has neither, so
        /// buttons from this class always have IsCancel and IsDestroy false.
        /// </summary>
        public static IActionSheetButton CreateButton(string text, Action action)
        {
            return new ActionSheetButton { Text = text, _action = action };
        }

        public void PressButton()
        {
            _action?.Invoke();
        }
    }

    public class PageDialogService : IPageDialogService
    {
        /// <summary>The app this service was built in; its dialogs show on that app's top page.</summary>
        readonly Application _app = Application.Current;

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return CurrentPage().DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return CurrentPage().DisplayAlert(title, message, acceptButton, cancelButton);
        }

        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            IActionSheetButton cancel = buttons.FirstOrDefault(b => b != null && b.IsCancel);
            IActionSheetButton destroy = buttons.FirstOrDefault(b => b != null && b.IsDestroy);
            string[] others = buttons.Where(b => b != null && !b.IsCancel && !b.IsDestroy).Select(b => b.Text).ToArray();
            string chosen = await CurrentPage().DisplayActionSheet(title, cancel?.Text, destroy?.Text, others);
            buttons.FirstOrDefault(b => b != null && b.Text == chosen)?.PressButton();
        }

        Page CurrentPage()
        {
            return PageNavigationService.TopPage(_app) ?? throw new InvalidOperationException("No page is shown.");
        }
    }

    public interface IDeviceService
    {
        AppModel.RuntimePlatform RuntimePlatform { get; }

        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceService : IDeviceService
    {
        public AppModel.RuntimePlatform RuntimePlatform =>
            Enum.TryParse(Device.RuntimePlatform, out AppModel.RuntimePlatform platform) ? platform : AppModel.RuntimePlatform.Unknown;

        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
