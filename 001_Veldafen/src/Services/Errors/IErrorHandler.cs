/*
 * Declares error handling that records an exception and then either publishes it to analytics
 * synchronously or awaits a popup, optionally with a title.
 */
using System;
using System.Threading.Tasks;

namespace Veldafen.Services.Errors
{
    public interface IErrorHandler
    {
        void TrackAndPublishToAnalytics(Exception exception);

        Task TrackAndShowPopUpFor(Exception exception);
        Task TrackAndShowPopUpWithTitleFor(Exception exception, string titleText);

        Task ShowAlertPopup(string titleText, string exceptionMessage);
    }
}
