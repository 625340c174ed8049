/*
 * The behavior subscribes to the list's ItemAppearing and SizeChanged events on attach and
 * unsubscribes on detach. Each handler runs UpdateDataCommand only when CanExecute allows it. The
 * list does not supply ItemsCount, so it must be bound to the current number of items. The
 * end-of-list check and the empty-list check both depend on that value.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Behaviors
{
    /// <summary>
    /// Asks for more data while the list's content does not fill it: UpdateDataCommand runs with
    /// UpdateDataCommandParameter when the list is laid out with no items, and once the item at
    /// ItemsCount - 1 appears.
    /// </summary>
    public class ListViewContentHeightBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty UpdateDataCommandProperty = BindableProperty.Create(
            nameof(UpdateDataCommand), typeof(ICommand), typeof(ListViewContentHeightBehavior));
        public static readonly BindableProperty UpdateDataCommandParameterProperty = BindableProperty.Create(
            nameof(UpdateDataCommandParameter), typeof(object), typeof(ListViewContentHeightBehavior));
        /// <summary>
        /// Defaults to 0, so an unbound count looks like an empty list to the size check.
        /// </summary>
        public static readonly BindableProperty ItemsCountProperty = BindableProperty.Create(
            nameof(ItemsCount), typeof(int), typeof(ListViewContentHeightBehavior), 0);

        public ICommand UpdateDataCommand
        {
            get => (ICommand)GetValue(UpdateDataCommandProperty);
            set => SetValue(UpdateDataCommandProperty, value);
        }

        public object UpdateDataCommandParameter
        {
            get => GetValue(UpdateDataCommandParameterProperty);
            set => SetValue(UpdateDataCommandParameterProperty, value);
        }

        public int ItemsCount
        {
            get => (int)GetValue(ItemsCountProperty);
            set => SetValue(ItemsCountProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemAppearing += ListView_ItemAppearing;
            bindable.SizeChanged += ListView_SizeChanged;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= ListView_ItemAppearing;
            bindable.SizeChanged -= ListView_SizeChanged;
            base.OnDetachingFrom(bindable);
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Example: with ItemsCount 20, the appearance of index 19 asks for more. If ItemsCount
            // does not match the list's items, a different item, or none, triggers the request.
            if (e.ItemIndex == ItemsCount - 1 && UpdateDataCommand?.CanExecute(UpdateDataCommandParameter) == true)
                UpdateDataCommand.Execute(UpdateDataCommandParameter);
        }

        private void ListView_SizeChanged(object sender, System.EventArgs e)
        {
            // Height > 0 skips layout passes made before the list has a size. ItemsCount 0 covers
            // the case where no item can ever appear to trigger the first request.
            if (((ListView)sender).Height > 0 && ItemsCount == 0 && UpdateDataCommand?.CanExecute(UpdateDataCommandParameter) == true)
                UpdateDataCommand.Execute(UpdateDataCommandParameter);
        }
    }
}
