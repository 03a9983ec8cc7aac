/*
 * Defines the Xamarin.Forms application as a Prism application: the constructor only loads the
 * XAML half of this class, and the startup hook is empty.
 */
using Veldafen.Constants;
using Veldafen.DependencyResolver;
using Veldafen.Enumerations;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services.TagManager;
using Veldafen.ViewModels;
using Veldafen.ViewModels.Persistence;
using Veldafen.ViewModels.Popups;
using Veldafen.Views;
using Veldafen.Views.Persistence;
using Veldafen.Views.Popups;
using Veldafen.Views.Timers;
using Veldafen.Views.Timers.Essential;
using Veldafen.Views.Timers.TimerTaskManager;
using Veldafen.Views.TreeList;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen
{
    public partial class App : PrismApplication
    {
        public App()
        {
            // Builds the resources and settings declared in the XAML half of this partial class.
            InitializeComponent();
        }

        /// <summary>
        /// Prism calls this after its container is set up; because the body is empty, no first page
        /// is opened here.
        /// </summary>
        protected override void OnInitialized()
        {
        }

    }
}
