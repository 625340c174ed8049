/*
 * Turns down, move and up calls into drag and swipe events. OnDown sets IsTapped true, each OnMove
 * stores y and raises OnDragging with both offsets, and OnUp sets IsTapped false. The IsTapped
 * change handler then raises OnSwipe carrying the last stored y offset.
 */
namespace Loyalty.Mobile.Views
{
    using System;
    using Xamarin.Forms;
    using Loyalty.Mobile.Views.Abstract;
    using Loyalty.Mobile.Views.Args;
    using DragEventArgs = Loyalty.Mobile.Views.Args.DragEventArgs;

    public class DragStackLayout : StackLayout, IMotionEventAction
    {
        public static BindableProperty IsTappedProperty = BindableProperty.Create(
                propertyName: "IsTapped",
                returnType: typeof(bool),
                declaringType: typeof(DragStackLayout),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: IsTappedPropertyChanged);

        protected double _lastYOffset;
        public event EventHandler<DragEventArgs> OnDragging;
        public event EventHandler<SwipeOffsetEventArgs> OnSwipe;

        private static void IsTappedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as DragStackLayout;
            // Fires only on a change to false with a nonzero truncated offset: a last y of 0.7
            // casts to 0 and is skipped, while -12.4 raises OnSwipe.
            if (view == null || (int) view._lastYOffset == 0 || !(newValue is bool tapped) || tapped)
                return;

            view.OnSwipe?.Invoke(view, new SwipeOffsetEventArgs { YOffset = view._lastYOffset });
        }

        public bool IsTapped
        {
            get { return (bool)GetValue(IsTappedProperty); }
            set { SetValue(IsTappedProperty, value); }
        }

        public void OnDown()
        {
            SetValue(IsTappedProperty, true);
        }

        public void OnMove(double x, double y)
        {
            _lastYOffset = y;
            OnDragging?.Invoke(this, new DragEventArgs { XOffset = x, YOffset = y });
        }
        
        public void OnUp()
        {
            SetValue(IsTappedProperty, false);
        }
    }
}
