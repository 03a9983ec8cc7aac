/*
 * Wraps one Site model for display in a list and adds the selection, address, image and highlight
 * state that the view binds to.
 */
using Veldafen.Models.Sites;
using Veldafen.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace Veldafen.ViewModels.Sites
{
    public class SiteViewModel : PageViewModelBase
    {
        public Models.Sites.Site Site { get; set; }

        private bool _isSelected;
        private string _address;
        private bool _addressProvided;
        public ImageSource _siteImage;
        public bool _isHighlighted;

        public bool IsChecked
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsChecked));
                // Publishes on every set, even when the value is unchanged. It passes this
                // instance so subscribers know which site was toggled.
                EventAggregator.GetEvent<SiteCheckboxToggledEvent>().Publish(this);
            }
        }

        public string Address
        {
            get => _address;
            set
            {
                _address = value;
                // AddressProvided is computed from Address, so its change notification is raised
                // here rather than in its own setter.
                RaisePropertyChanged(nameof(AddressProvided));
            }
        }

        public bool AddressProvided
        {
            get => Address == null;
            set => SetProperty(ref _addressProvided, value);
        }

        public ImageSource SiteImage
        {
            get => _siteImage;
            set => SetProperty(ref _siteImage, value);
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set => SetProperty(ref _isHighlighted, value);
        }

        public SiteViewModel(IEventAggregator eventAggregator, INavigationService navigationService) : base(eventAggregator, navigationService)
        {
        }
    }
}
