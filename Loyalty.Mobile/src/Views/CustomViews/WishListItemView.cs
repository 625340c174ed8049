/*
 * Swaps a view's content between two templates according to a nullable bindable flag. True builds
 * GottenItemTemplate's content, false builds WishItemTemplate's, and null leaves the current
 * content in place. Both templates are plain properties, so they need to be assigned before the
 * flag gets a value.
 */
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
    public class WishListItemView : ContentView
    {
        public static readonly BindableProperty IsGottenProperty = BindableProperty.Create(
            nameof(IsGotten), typeof(bool?),
            typeof(WishListItemView),
            defaultValue: default(bool?),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: IsGottenPropertyChanged);

        public bool? IsGotten
        {
            get => (bool?)GetValue(IsGottenProperty);
            set => SetValue(IsGottenProperty, value);
        }

        public DataTemplate WishItemTemplate { get; set; }
        public DataTemplate GottenItemTemplate { get; set; }

        static async void IsGottenPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is WishListItemView view && newValue is bool isGotten)
            {
                var template = isGotten ? view.GottenItemTemplate : view.WishItemTemplate;

                if (template.CreateContent() is View contentView)
                {
                    if (view.Content != null)
                    {
                        // Only a replacement is deferred, by 10 ms, while the first content is set
                        // at once. Because the handler is async void, the property setter returns
                        // before the swap.
                        await System.Threading.Tasks.Task.Delay(new TimeSpan(0, 0, 0, 0, 10));
                    }
                    view.Content = contentView;
                }
            }
        }
    }
}
