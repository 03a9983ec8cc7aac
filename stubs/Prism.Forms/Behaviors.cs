// Stand-in for Prism.Behaviors: EventToCommandBehavior runs a command when an event of the element
// it is attached to fires; its bindings follow that element's BindingContext.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>A behavior whose BindingContext follows the element it is attached to.</summary>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnAssociatedBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }
    }

    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        static readonly MethodInfo OnEventRaisedMethod =
            typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance);

        EventInfo _eventInfo;
        Delegate _handler;

        /// <summary>The name of the attached element's event, e.g. Appearing or ItemTapped.</summary>
        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>Passed to the command; when null, the converted event arguments are passed instead.</summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>Turns the event arguments into the command parameter when CommandParameter is null.</summary>
        public IValueConverter Converter { get; set; }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            _handler = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, OnEventRaisedMethod);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        void OnEventRaised(object sender, EventArgs eventArgs)
        {
            if (Command == null)
            {
                return;
            }

            // Prism's behavior can first take a property of the event arguments named by
            // EventArgsParameterPath; this stub has no such step, so only CommandParameter or the
            // converter supplies the parameter.
            object parameter = CommandParameter;
            if (parameter == null && Converter != null && eventArgs != null && eventArgs != EventArgs.Empty)
            {
                // The converter gets null as its parameter here, where Prism passes
                // EventArgsConverterParameter.
                parameter = Converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            }

            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
