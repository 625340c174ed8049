/*
 * On attach, the behavior finds the event by reflection, builds a delegate of that event's own
 * handler type that points at OnEvent, and subscribes it. On detach, it removes that delegate. It
 * also copies the view's BindingContext and follows later changes to it, so bindings on Command
 * and CommandParameter resolve against the view's data. EventName has to be set before the
 * behavior is attached, because it is read only once, in OnAttachedTo.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Behaviors
{
    /// <summary>
    /// Executes Command when the view raises the event named EventName. The parameter is
    /// CommandParameter, or else the event args run through Converter (which gets the view as its
    /// parameter), or else the event args.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(
            nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(
            nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private EventInfo _eventInfo;
        private Delegate _handler;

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
            // Behaviors do not inherit the view's binding context, so without this copy a Command
            // binding would have no source.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += View_BindingContextChanged;

            // An unknown EventName throws at attach time instead of leaving the behavior silently
            // inactive.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            // GetDeclaredMethod also finds the private OnEvent. CreateDelegate binds it to this
            // instance under the event's delegate type, which works for any handler whose args
            // derive from EventArgs.
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // _eventInfo is still null when attaching threw before the event was resolved.
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= View_BindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void View_BindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            // Example: with no CommandParameter and no Converter, the raw event args are passed.
            // With a Converter, its result is passed unless it is null, in which case e is used.
            var parameter = CommandParameter ?? Converter?.Convert(e, typeof(object), sender, CultureInfo.CurrentUICulture) ?? e;
            // A null command, or one whose CanExecute is false, makes the event do nothing.
            if (Command?.CanExecute(parameter) == true)
                Command.Execute(parameter);
        }
    }
}
