/*
 * Builds the wish list's row templates in code. Three loaders forward to other loaders, one builds
 * the editable row for an item being typed, and one reuses the wish-row layout with struck-through
 * content for bought items. Styles and background colours are set as dynamic resources, so they
 * follow resource changes at run time.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.CustomViews;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class WishListView : DisposableView
    {
        /// <summary>
        /// References to the view's elements, shared with the rest of the partial class.
        /// </summary>
        private DisposableView View;
        private Label TitleLabel;
        private CustomCollectionView CollectionView;
        private ModernEmptySplashView ModernEmptySplashView;
        private ActionButton AddButton;

        /// <summary>
        /// These three loaders return another loader's result unchanged, so each template they
        /// serve has that loader's layout.
        /// </summary>
        private object LoadWishItemTemplate() => LoadWishListItem();

        private object LoadGottenHeaderTemplate() => LoadTitleTemplate();

        private object LoadWishAndGottenItemTemplate() => LoadWishListItemTemplate();

        /// <summary>
        /// The row of an item being typed in: an entry that takes focus once sized and commits
        /// the item when it loses focus.
        /// </summary>
        private object LoadUncommitedItemTemplate()
        {
            var entry = new AutoFocusedEntry
            {
                Keyboard = Keyboard.Text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ReturnType = ReturnType.Done,
                Margin = new Thickness(20)
            };
            // Both handlers are methods of this view, so every row's entry reports back to the
            // same view instance.
            entry.Unfocused += ItemNameEntry_Unfocused;
            entry.SizeChanged += NonBorderedEntry_SizeChanged;
            entry.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            entry.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");
            // The placeholder binding is taken from TranslateExtension by calling ProvideValue
            // directly with a null service provider, as XAML is not used here.
            entry.SetBinding(Entry.PlaceholderProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Purchase" }).ProvideValue(null));

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { entry }
            };
            grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            grid.GestureRecognizers.Add(new TapGestureRecognizer());
            return grid;
        }

        /// <summary>
        /// The row of a bought item: the title struck through and dimmed, the quantity beside it,
        /// the same swipe items as a wish row.
        /// </summary>
        private object LoadGottenItemTemplate()
        {
            // The casts rely on LoadWishListItem returning a StackLayout whose first child is a
            // CustomSwipeView; any other shape throws InvalidCastException.
            var row = (StackLayout)LoadWishListItem();
            var swipeView = (CustomSwipeView)row.Children[0];

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextDecorations = TextDecorations.Strikethrough,
                Opacity = 0.5
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");

            var quantityLabel = new Label
            {
                WidthRequest = 30,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 15),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            // Column 1 is contentGrid's Auto column, so the 30-unit quantity sits at the right and
            // the title fills the star column.
            Grid.SetColumn(quantityLabel, 1);
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            quantityLabel.SetDynamicResource(VisualElement.StyleProperty, "20CaptionColorRegularLabelStyle");

            var contentGrid = new Grid
            {
                Padding = new Thickness(20, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children = { titleLabel, quantityLabel }
            };
            contentGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            // Only the swipe view's content is replaced, so the swipe items it already holds stay
            // as they were.
            swipeView.Content = contentGrid;
            return row;
        }
    }
}
