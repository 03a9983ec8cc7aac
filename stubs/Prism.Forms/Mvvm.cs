// Stand-in for Prism.Mvvm: BindableBase for view models, and ViewModelLocator, which gives a view
// the view model registered for its type (built by the application's container).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Stores the value and raises PropertyChanged when it differs from the old one.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, null, propertyName);
        }

        /// <summary>As above, running <paramref name="onChanged"/> before PropertyChanged when the value changes.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    public static class ViewModelLocator
    {
        /// <summary>True: the view gets the view model registered for its type as BindingContext.</summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        /// <summary>Registered views by type name (pages for navigation, views for dialogs).</summary>
        internal static readonly ConcurrentDictionary<string, Type> Views = new ConcurrentDictionary<string, Type>();

        static readonly ConcurrentDictionary<Type, Type> ViewModels = new ConcurrentDictionary<Type, Type>();

        /// <summary>Builds a view model for a view; set by the application once its container exists.</summary>
        internal static Func<object, Type, object> ViewModelFactory;

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        internal static void Register(Type viewType, Type viewModelType)
        {
            Views[viewType.Name] = viewType;
            if (viewModelType != null)
            {
                ViewModels[viewType] = viewModelType;
            }
        }

        /// <summary>Wires the view model unless the view already asked for it (it is wired once).</summary>
        internal static void EnsureViewModel(BindableObject view)
        {
            if (GetAutowireViewModel(view) == null)
            {
                SetAutowireViewModel(view, true);
            }
        }

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Views without a registered view model (list views inside pages) keep their inherited context.
            if ((bool?)newValue == true && ViewModelFactory != null && ViewModels.TryGetValue(bindable.GetType(), out Type viewModelType))
            {
                bindable.BindingContext = ViewModelFactory(bindable, viewModelType);
            }
        }
    }
}
