/*
 * Builds, in code, the view for one wish-list row: a swipeable row whose content grid shows a
 * bound title and a minus/quantity/plus control, followed by a thin separator. The left swipe
 * items hold a read-status check mark. The right swipe items hold a delete button whose command
 * comes from the element named "View" and whose parameter is the row's WishListGoodViewModel.
 * Press, swipe-end and tap events go to handlers elsewhere in this partial class. Colors and label
 * styles are applied as dynamic resources, so they follow changes to the resource dictionaries.
 */
using System.Collections.Generic;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class WishListView : DisposableView
    {
        /// <summary>
        /// Each call builds a new view tree with its own controls and handler subscriptions, so
        /// rows share no elements. Bindings created without a source, such as Title and Quantity,
        /// resolve against the row's BindingContext.
        /// </summary>
        private View LoadWishListItem()
        {
            var readStatusImage = new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                Margin = new Thickness(20, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = PlatformImage("wish_item_done_check_mark.png", "Images/wish_item_done_check_mark.png")
            };
            // The StyleId matches the name registered in the row's name scope at the end of this
            // method, so name lookups inside the row find this element.
            var readStatusButton = new StackLayout
            {
                StyleId = "ReadStatusButton",
                HorizontalOptions = LayoutOptions.Start,
                Children = { readStatusImage }
            };
            readStatusButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "AccrualColor");
            var readStatusItem = new SwipeItemView { Content = readStatusButton };

            var deleteImage = new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Source = PlatformImage("red_trash.png", "Images/red_trash.png")
            };
            var deleteCaption = new Label { VerticalOptions = LayoutOptions.StartAndExpand };
            deleteCaption.SetDynamicResource(VisualElement.StyleProperty, "14WarnColorRegularLabelStyle");
            // The translate markup extension is used from code here; ProvideValue(null) gives no
            // service provider and returns a binding for the localized caption under the key
            // "RightSwipeButtonCaption".
            IMarkupExtension<BindingBase> caption = new TranslateExtension { Text = "RightSwipeButtonCaption" };
            deleteCaption.SetBinding(Label.TextProperty, caption.ProvideValue(null));
            var deleteButton = new StackLayout
            {
                StyleId = "DeleteButton",
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0, 0, 20, 0),
                Children = { deleteImage, deleteCaption }
            };
            var deleteItem = new SwipeItemView { Content = deleteButton };
            // The source is looked up by name when this method runs and is read once (OneTime), so
            // an element named "View" must already be registered in the page before rows are
            // built.
            deleteItem.SetBinding(SwipeItemView.CommandProperty,
                new Binding("RemoveCommitedItemCommand", BindingMode.OneTime, source: this.FindByName<object>("View")));
            // The path "." binds the parameter to the nearest ancestor binding context of type
            // WishListGoodViewModel itself, so the remove command receives the row's own item.
            deleteItem.SetBinding(SwipeItemView.CommandParameterProperty,
                new Binding(".", BindingMode.OneTime,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WishListGoodViewModel))));

            var titleLabel = new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");

            var decreaseButton = new MotionActionGrid
            {
                AutomationId = "WishListItemTemplateGrid3",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            decreaseButton.OnPress += DecreaseQuantity_OnPress;
            // The converter's output for Quantity, with MinValue 1, is compared with "True" and
            // "False". A "True" match sets the minus button's opacity to 1, and a "False" match
            // sets it to 0.
            decreaseButton.Triggers.Add(QuantityTrigger("True", 1d));
            decreaseButton.Triggers.Add(QuantityTrigger("False", 0d));
            decreaseButton.Effects.Add(new TapEffect());
            var minusLine = new BoxView
            {
                HeightRequest = 3,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 10)
            };
            minusLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "WrittenOffColor");
            decreaseButton.Children.Add(minusLine);

            var quantityLabel = new Label
            {
                Margin = new Thickness(7, 15, 7, 15),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HorizontalTextAlignment = TextAlignment.Center
            };
            quantityLabel.SetDynamicResource(VisualElement.StyleProperty, "20CaptionColorRegularLabelStyle");
            quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", BindingMode.OneWay));

            // Unlike the minus button, the plus button gets no triggers, so its opacity does not
            // depend on Quantity.
            var increaseButton = new MotionActionGrid { AutomationId = "WishListItemTemplateGrid5" };
            increaseButton.OnPress += IncreaseQuantity_OnPress;
            increaseButton.Effects.Add(new TapEffect());
            var plusHorizontalLine = new BoxView
            {
                HeightRequest = 3,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 10, 20, 10)
            };
            plusHorizontalLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "AccrualColor");
            increaseButton.Children.Add(plusHorizontalLine);
            // This line has the same center and margins as the horizontal line, so the two cross
            // and draw a plus sign.
            var plusVerticalLine = new BoxView
            {
                HeightRequest = 15,
                WidthRequest = 3,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 10, 20, 10)
            };
            plusVerticalLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "AccrualColor");
            increaseButton.Children.Add(plusVerticalLine);

            var quantityPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children = { decreaseButton, quantityLabel, increaseButton }
            };
            // Column 1 is Auto width and holds the quantity controls, while column 0 (Star) gives
            // the title all remaining width.
            Grid.SetColumn(quantityPanel, 1);

            var contentGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            contentGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            contentGrid.Children.Add(titleLabel);
            contentGrid.Children.Add(quantityPanel);

            var swipeView = new CustomSwipeView
            {
                SwipeTreshold = 5,
                LeftItems = new SwipeItems { readStatusItem },
                RightItems = new SwipeItems { deleteItem },
                Content = contentGrid
            };
            // The handler runs after each swipe gesture on this row.
            swipeView.SwipeEnded += SwipeView_SwipeEnded;

            // This makes a half-height, half-opacity line with a 20-unit inset on each side that
            // divides consecutive rows.
            var separator = new BoxView
            {
                HeightRequest = 0.5,
                Opacity = 0.5,
                Margin = new Thickness(20, 0, 20, 1)
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "SeparatorColor");

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Children = { swipeView, separator }
            };
            layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            // The recognizer sits on the outer layout, so taps anywhere on the row, including the
            // separator, reach TapGestureRecognizer_Tapped.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            layout.GestureRecognizers.Add(tapGestureRecognizer);

            // Each row gets its own name scope, so "ReadStatusButton" and "DeleteButton" are
            // registered once per row and do not clash across rows. A lookup that starts from a
            // row's elements finds that row's buttons.
            var nameScope = new NameScope();
            NameScope.SetNameScope(layout, nameScope);
            ((INameScope)nameScope).RegisterName("ReadStatusButton", readStatusButton);
            ((INameScope)nameScope).RegisterName("DeleteButton", deleteButton);

            return layout;
        }

        /// <summary>
        /// Builds one opacity trigger for a Grid. The value is the string that the converted
        /// Quantity must equal, and the opacity is what the Setter applies while it matches. The
        /// trigger is created with typeof(Grid), so it can be added to the MotionActionGrid button.
        /// </summary>
        private static DataTrigger QuantityTrigger(string value, double opacity)
        {
            return new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("Quantity", BindingMode.OneWay, new IntToVisibleConverter { MinValue = 1 }),
                Value = value,
                Setters = { new Setter { Property = VisualElement.OpacityProperty, Value = opacity } }
            };
        }

        /// <summary>
        /// Android gets a bare file name and iOS gets a path under Images/. On returning, the
        /// OnPlatform value is converted to FileImageSource through its implicit conversion, which
        /// takes the entry for the platform the app is running on.
        /// </summary>
        private static FileImageSource PlatformImage(string androidFile, string iosFile)
        {
            var image = new OnPlatform<FileImageSource>();
            image.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = androidFile });
            image.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = iosFile });
            return image;
        }
    }
}
