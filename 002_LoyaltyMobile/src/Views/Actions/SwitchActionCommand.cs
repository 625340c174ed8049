using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Executes Command with ParameterValue when the switch is toggled. Both are given as bindings
    /// (actions are not bindable) and are read against the switch's BindingContext when it fires.
    /// </summary>
    public class SwitchActionCommand : TriggerAction<Switch>
    {
        private static readonly BindableProperty ValueProperty = BindableProperty.Create(
            "Value", typeof(object), typeof(SwitchActionCommand));

        public BindingBase Command { get; set; }

        public BindingBase ParameterValue { get; set; }

        protected override void Invoke(Switch sender)
        {
            var parameter = Evaluate(ParameterValue, sender);
            if (Evaluate(Command, sender) is ICommand command && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        private static object Evaluate(BindingBase binding, Switch sender)
        {
            if (binding == null)
                return null;

            var holder = new Holder { BindingContext = sender.BindingContext };
            holder.SetBinding(ValueProperty, binding);
            var value = holder.GetValue(ValueProperty);
            holder.RemoveBinding(ValueProperty);
            return value;
        }

        private class Holder : BindableObject
        {
        }
    }
}
