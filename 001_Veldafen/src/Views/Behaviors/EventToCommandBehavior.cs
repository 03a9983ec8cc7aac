/*
 * Bridges any view event to an ICommand by reflection. On attach it looks up the event by name on
 * the view's runtime type, builds a delegate of that event's own handler type pointing at the
 * private OnEvent, and subscribes it. On detach it removes that same delegate. The view's
 * BindingContext is copied at attach and on each change, so bindings on Command resolve against
 * the view's view model. EventName must be set before the behaviour is attached.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named EventName. The command gets
    /// CommandParameter when it is set, else the event arguments passed through Converter, else
    /// the event arguments themselves. The behaviour takes the view's binding context, so
    /// Command can bind to the page's view model.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty ConverterProperty =
            BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// These three are kept from attach so detach can remove exactly the delegate that was
        /// added.
        /// </summary>
        private View _associatedObject;
        private EventInfo _eventInfo;
        private Delegate _eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(ConverterProperty);
            set => SetValue(ConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            // Copied at once because the view may already have its context when the behaviour
            // attaches.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // A name that matches no event on the view's type fails at attach with an
            // ArgumentException, for example EventName "ItemTapped" on a Button.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event named '{EventName}' on {bindable.GetType().Name}");
            var handlerMethod = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // Binds OnEvent to this instance as the event's exact handler type. OnEvent takes
            // (object, object), which accepts any reference-type sender and arguments.
            _eventHandler = handlerMethod.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _eventHandler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // With no bound command, the event is ignored.
            if (Command == null)
            {
                return;
            }

            object parameter;
            // Precedence: a set CommandParameter wins, then Converter output, then the raw
            // arguments. For ItemTapped with ItemTappedEventArgsToItemTappedConverter and no
            // CommandParameter, the command gets the tapped item.
            if (CommandParameter != null)
            {
                parameter = CommandParameter;
            }
            else if (Converter != null)
            {
                parameter = Converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            }
            else
            {
                parameter = eventArgs;
            }

            // CanExecute sees the same parameter Execute would get. A false result drops the event
            // without notice.
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
