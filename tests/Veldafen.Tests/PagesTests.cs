/*
 * Records every page and dialog registration in place of the real container. Then, inside
 * MainThread.Invoke, it resolves each recorded view and its view model from the running app's
 * Prism container. Errors are collected rather than stopping at the first one. The test passes
 * when more than 80 views were recorded and none failed.
 */
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Unity;
using Stubs;
using Veldafen.DependencyInjection.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>Every page and dialog the app registers is created with its view model.</summary>
    public class PagesTests
    {
        /// <summary>
        /// Captures each registration call as a view and view-model pair. The single-type overload
        /// stores a null view model, so binding is skipped for that view later.
        /// </summary>
        private sealed class RecordingRegistry : IContainerRegistryWrapper
        {
            public readonly List<(Type View, Type ViewModel)> Views = new List<(Type, Type)>();

            public void RegisterForNavigation<TView>() where TView : Page => Views.Add((typeof(TView), null));

            public void RegisterForNavigation<TView, TViewModel>(Type viewModel) where TView : Page where TViewModel : class => Views.Add((typeof(TView), viewModel));

            public void RegisterDialog<TView, TViewModel>(Type viewModel) where TView : View where TViewModel : class, Prism.Services.Dialogs.IDialogAware => Views.Add((typeof(TView), viewModel));
        }

        [Fact]
        public void EveryRegisteredPageAndDialogIsCreatedWithItsViewModel()
        {
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 });
            var registry = new RecordingRegistry();
            App.RegisterViews(registry);
            App.RegisterDialogs(registry);

            var failures = new List<string>();
            MainThread.Invoke(() =>
            {
                IContainerProvider container = ((PrismApplication)Application.Current).Container;
                foreach (var (view, viewModel) in registry.Views)
                {
                    try
                    {
                        var element = (BindableObject)container.Resolve(view);
                        if (viewModel != null)
                        {
                            element.BindingContext = container.Resolve(viewModel);
                        }
                    }
                    catch (Exception e)
                    {
                        // Uses the inner exception's message when there is one, otherwise the
                        // outer one, prefixed with the view's name.
                        failures.Add(view.Name + ": " + (e.InnerException ?? e).Message);
                    }
                }
            });

            // The count check keeps the test from passing vacuously when registration recorded few
            // or no views.
            Assert.True(registry.Views.Count > 80);
            Assert.Empty(failures);
        }
    }
}
