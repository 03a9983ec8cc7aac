/*
 * Backs a Prism dialog for choosing a site. Opening it runs the sites page's OnPageAppearing
 * action, and the busy flag and site list come back through two event-aggregator events. The
 * dialog closes itself through RequestClose with an action parameter: SelectSite plus the chosen
 * site when SelectedSite is set, CreateSite when add-new is tapped, or null parameters on cancel.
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
using System.Linq;
using Xamarin.Forms;

namespace Veldafen.ViewModels.Dialogs
{
    public class ChangeSiteDialogViewModel : BindableBase, IDialogAware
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
                // The close request follows SetProperty unconditionally, so every assignment
                // closes the dialog, including re-selecting the same site or setting null.
                SetProperty(ref _selectedSite, value);

                var parameters = new DialogParameters
                {
                    { "action", "SelectSite" },
                    { "selectedSite", _selectedSite }
                };
                RequestClose?.Invoke(parameters);
            }
        }

        public ChangeSiteDialogViewModel(IEventAggregator eventAggregator, ISitesPageActionFactory sitesPageActionFactory)
        {
            _eventAggregator = eventAggregator;
            _sitesPageActionFactory = sitesPageActionFactory;
            CancelChangeSiteCommand = new DelegateCommand(CancelChangeSite);
            AddNewSiteTappedCommand = new DelegateCommand(OnAddNewSiteButtonTapped);
            _eventAggregator.GetEvent<ChangeSitesPageIsBusyTo>().Subscribe(OnChangeHandleSiteSharePageIsBusyTo);
            // Busy state and the site list change only through these two events.
            _eventAggregator.GetEvent<ChangeSitesListTo>().Subscribe(OnChangeSitesListTo);
            // Starts with an empty list, so the view has a non-null collection before the first
            // list event arrives.
            SitesList = new ObservableCollection<SiteViewModel>();
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // Loads sites by reusing the sites page's appearing action; its results reach this
            // dialog through the events subscribed in the constructor.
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
            if (sitesList != null)
            {
                // A non-null list is copied and sorted by site name, so Pine, Ash, Oak becomes
                // Ash, Oak, Pine. A null payload is stored as null.
                SitesList = new ObservableCollection<SiteViewModel>(sitesList.OrderBy(x => x.Site.Name));
            }
            else
            {
                SitesList = sitesList;
            }
        }

        private async void OnAddNewSiteButtonTapped()
        {
            // With no listener attached there is nothing to close, so the tap is ignored.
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
