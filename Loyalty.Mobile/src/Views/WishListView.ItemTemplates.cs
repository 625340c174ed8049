/*
 * Builds the views for the wish list's title rows and item rows. The title row is a tappable grid
 * with a label bound to Title. The item row is a WishListItemView bound to IsGotten and given two
 * data templates, each looked up by key in this view's resources first and then in the
 * application's.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.CustomViews;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class WishListView : DisposableView
    {
        private View LoadTitleTemplate()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // A dynamic resource is re-applied whenever the named resource changes, so the row's
            // colour follows theme updates.
            grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The recognizer sits on the grid rather than the label, so the tap target is the
            // whole row.
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            grid.GestureRecognizers.Add(tapGestureRecognizer);

            var titleLabel = new Label
            {
                Padding = new Thickness(20, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorBoldLabelStyle");
            titleLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            grid.Children.Add(titleLabel);

            return grid;
        }

        private View LoadWishListItemTemplate()
        {
            var itemView = new WishListItemView();
            // OneWay means the item view reads IsGotten but never writes it back to the source.
            itemView.SetBinding(WishListItemView.IsGottenProperty, "IsGotten", BindingMode.OneWay);
            itemView.WishItemTemplate = FindTemplate("WishItemTemplate");
            itemView.GottenItemTemplate = FindTemplate("GottenItemTemplate");
            return itemView;
        }

        private DataTemplate FindTemplate(string key)
        {
            // If a key exists here, it wins over an application resource with the same key.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (DataTemplate)value;
            }
            // If the key is missing here as well, the indexer throws. A value that is not a
            // DataTemplate fails the cast.
            return (DataTemplate)Application.Current.Resources[key];
        }
    }
}
