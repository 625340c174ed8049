/*
 * Colors a label's background from a boolean on its binding context. A change to either color
 * property calls SetBackgroundColor. It takes the path of the first trigger's data binding, reads
 * that property from BindingContext by reflection, and picks ActiveColor for true or InactiveColor
 * for false. Dispose detaches both color bindings and then unapplies the remaining bindings.
 */
namespace Loyalty.Mobile.Views
{
    using System;
    using Xamarin.Forms;

    public class DynamicLabel : Label, IDisposable
    {
        public static readonly BindableProperty ActiveColorProperty =
            BindableProperty.Create(nameof(ActiveColor), typeof(Color), typeof(DynamicLabel), null, BindingMode.TwoWay,
                                    propertyChanged: ActiveColorPropertyChanged);

        public static readonly BindableProperty InactiveColorProperty =
            BindableProperty.Create(nameof(InactiveColor), typeof(Color), typeof(DynamicLabel), null, BindingMode.TwoWay,
                                    propertyChanged: InactiveColorPropertyChanged);

        public static void ActiveColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as DynamicLabel;
            if (instance == null)
            {
                return;
            }

            instance.SetBackgroundColor();
        }

        public Color ActiveColor
        {
            get { return (Color)GetValue(ActiveColorProperty); }
            set { SetValue(ActiveColorProperty, value); }
        }

        public static void InactiveColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DynamicLabel instance = bindable as DynamicLabel;
            if (instance == null)
            {
                return;
            }

            instance.SetBackgroundColor();
        }
        
        public Color InactiveColor
        {
            get { return (Color)GetValue(InactiveColorProperty); }
            set { SetValue(InactiveColorProperty, value); }
        }

        private void SetBackgroundColor()
        {
            // Only the first trigger is consulted; with no triggers, or a first trigger that is
            // not a DataTrigger, the background is left as is.
            if (Triggers.Count == 0 || !(Triggers[0] is DataTrigger dataTrigger))
                return;

            // The path is looked up as a single property name, so a dotted path such as
            // "Item.Flag" finds no property and returns early.
            var propertyName = ((Binding)dataTrigger.Binding).Path;
            var property = BindingContext?.GetType().GetProperty(propertyName);
            if (property == null)
                return;

            var value = property.GetValue(BindingContext);

            bool active;
            // Null or non-boolean values leave the background unchanged.
            if (value is bool b)
            {
                active = b;
            }
            else
            {
                return;
            }

            // Only the two color-change handlers call this method, so the background is recomputed
            // just when a color changes.
            BackgroundColor = active ? ActiveColor : InactiveColor;
        }

        public virtual void Dispose()
        {
            RemoveBinding(ActiveColorProperty);
            RemoveBinding(InactiveColorProperty);
            UnapplyBindings();
        }
    }
}
