/*
 * Template for page actions. Execute marks the page busy and runs the subclass's PerformAction. On
 * any exception, the error handler tracks it and shows a pop-up, then the subclass's extra error
 * step runs, and busy is always cleared at the end.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Errors;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Actions
{
    public abstract class PageAction
    {
        protected readonly INavigationService NavigationService;
        protected readonly IEventAggregator EventAggregator;
        private readonly IErrorHandler _errorHandler;

        protected PageAction(
          IEventAggregator eventAggregator,
          INavigationService navigationService,
          IErrorHandler errorHandler)
        {
            EventAggregator = eventAggregator;
            NavigationService = navigationService;
            _errorHandler = errorHandler;
        }

        protected abstract void SetPageIsBusyTo(bool isBusy);
        protected abstract Task PerformAction();
        protected abstract Task PerformAdditionalErrorCaseActions();

        public virtual async Task Execute()
        {
            SetPageIsBusyTo(true);

            try
            {
                await PerformAction();
            }
            catch (Exception exception)
            {
                await _errorHandler.TrackAndShowPopUpFor(exception);
                await PerformAdditionalErrorCaseActions();
            }
            finally
            {
                // Runs even if the error handler or the extra error step throws; that exception
                // then leaves Execute after busy is cleared.
                SetPageIsBusyTo(false);
            }
        }

        /// <summary>
        /// Completed task for subclasses that need no extra error step.
        /// </summary>
        protected static Task DoNothingMore() => Task.CompletedTask;
    }
}
