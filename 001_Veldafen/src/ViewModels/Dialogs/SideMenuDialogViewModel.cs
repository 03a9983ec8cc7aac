/*
 * Backs a Prism side-menu dialog for switching sites. Opening it runs the sites page's
 * OnPageAppearing action, and the busy flag and site list come back through event-aggregator
 * events. Unlike the change-site dialog, the list is stored exactly as received, neither copied
 * nor sorted. The dialog closes through RequestClose with action SelectSite plus the chosen site,
 * action CreateSite, or null parameters on cancel.
 */
using Veldafen.Services;
using Veldafen.ViewModels.Sites;
using Veldafen.ViewModels.Sites.SitesPage.Actions.Factory;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Veldafen.ViewModels.Dialogs
{
    public class SideMenuDialogViewModel : BindableBase, IDialogAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISitesPageActionFactory _sitesPageActionFactory;

        public event Action<IDialogParameters> RequestClose;

        public DelegateCommand CancelChangeSiteCommand { get; }
        public DelegateCommand AddNewSiteTappedCommand { get; private set; }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private ObservableCollection<SiteViewModel> _sitesList;
        public ObservableCollection<SiteViewModel> SitesList
        {
            get => _sitesList;
            set => SetProperty(ref _sitesList, value);
        }

        private SiteViewModel _selectedSite;
        public SiteViewModel SelectedSite
        {
            get => _selectedSite;
            set
            {
                // Every assignment closes the dialog, even re-selecting the same site or setting
                // null, because the close request is not conditioned on a change.
                SetProperty(ref _selectedSite, value);

                var parameters = new DialogParameters
                {
                    { "action", "SelectSite" },
                    { "selectedSite", _selectedSite }
                };
                RequestClose?.Invoke(parameters);
            }
        }

        public SideMenuDialogViewModel(IEventAggregator eventAggregator, ISitesPageActionFactory sitesPageActionFactory)
        {
            _eventAggregator = eventAggregator;
            _sitesPageActionFactory = sitesPageActionFactory;
            CancelChangeSiteCommand = new DelegateCommand(CancelChangeSite);
            AddNewSiteTappedCommand = new DelegateCommand(OnAddNewSiteButtonTapped);
            _eventAggregator.GetEvent<ChangeSitesPageIsBusyTo>().Subscribe(OnChangeHandleSiteSharePageIsBusyTo);
            _eventAggregator.GetEvent<ChangeSitesListTo>().Subscribe(OnChangeSitesListTo);
            // Starts empty, so the view binds to a non-null list before the first list event.
            SitesList = new ObservableCollection<SiteViewModel>();
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // Site loading is delegated to the factory's OnPageAppearing action, and results
            // return through the subscribed events.
            await _sitesPageActionFactory.GetAction("OnPageAppearing").Execute();
        }

        public void OnDialogClosed()
        {
        }

        private void CancelChangeSite()
        {
            RequestClose?.Invoke(null);
        }

        private void OnChangeHandleSiteSharePageIsBusyTo(bool isBusy)
        {
            IsBusy = isBusy;
        }

        private void OnChangeSitesListTo(ObservableCollection<SiteViewModel> sitesList)
        {
            // The publisher's collection instance is bound directly, so later changes to it show
            // here, and a null payload clears the list.
            SitesList = sitesList;
        }

        private async void OnAddNewSiteButtonTapped()
        {
            // With no listener there is nothing to close, so the tap is ignored.
            if (RequestClose is null)
            {
                return;
            }

            var parameters = new DialogParameters();
            parameters.Add("action", "CreateSite");

            RequestClose(parameters);
        }
    }
}
