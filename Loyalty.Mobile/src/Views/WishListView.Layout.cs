/*
 * Builds the wish list screen in code: title, template-selected item list over a fading empty
 * splash, and an add button.
 */
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Args;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Selectors;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class WishListView : DisposableView
    {
        /// <summary>
        /// The content grid binds its context to AssociatedViewModel, so the list and splash
        /// bindings resolve against that object.
        /// </summary>
        private void InitializeComponent()
        {
            var uncommitedItemTemplate = new DataTemplate(LoadUncommitedItemTemplate);
            var wishItemTemplate = new DataTemplate(LoadWishItemTemplate);
            var gottenItemTemplate = new DataTemplate(LoadGottenItemTemplate);
            var gottenHeaderTemplate = new DataTemplate(LoadGottenHeaderTemplate);
            var wishAndGottenItemTemplate = new DataTemplate(LoadWishAndGottenItemTemplate);

            Resources.Add("UncommitedItemTemplate", uncommitedItemTemplate);
            Resources.Add("WishItemTemplate", wishItemTemplate);
            Resources.Add("GottenItemTemplate", gottenItemTemplate);
            Resources.Add("GottenHeaderTemplate", gottenHeaderTemplate);
            Resources.Add("WishAndGottenItemTemplate", wishAndGottenItemTemplate);

            var itemTemplateSelector = new WishItemTemplateSelector
            {
                WishAndGottenItemTemplate = wishAndGottenItemTemplate,
                WishItemTemplate = wishItemTemplate,
                GottenItemTemplate = gottenItemTemplate,
                UncommitedItemTemplate = uncommitedItemTemplate,
                GottenHeaderTemplate = gottenHeaderTemplate
            };
            Resources.Add("WishItemTemplateSelector", itemTemplateSelector);

            var rootLayout = new StackLayout
            {
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var titleLabel = new Label
            {
                Margin = new Thickness(20d, 20d, 20d, 20d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LightBackgroundTitleColor");
            titleLabel.SetBinding(Label.TextProperty, "Title");
            rootLayout.Children.Add(titleLabel);

            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30d
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemCommonBackgroundColor");
            rootLayout.Children.Add(separator);

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.SetBinding(BindableObject.BindingContextProperty, "AssociatedViewModel");

            var collectionView = new CustomCollectionView
            {
                IsGrouped = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("WishAndGottenItems", BindingMode.OneWay));
            collectionView.ItemTemplate = itemTemplateSelector;
            contentGrid.Children.Add(collectionView);

            var emptySplashView = new Loyalty.Mobile.Views.ModernEmptySplashView();
            emptySplashView.SetBinding(Loyalty.Mobile.Views.ModernEmptySplashView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));

            var splashTrigger = new DataTrigger(typeof(Loyalty.Mobile.Views.ModernEmptySplashView))
            {
                Binding = new Binding("IsSplashVisible", BindingMode.OneWay),
                Value = "True"
            };
            splashTrigger.EnterActions.Add(new VisibilityAction
            {
                SourceVisibility = false,
                TargetVisibility = true
            });
            splashTrigger.EnterActions.Add(new ViewOpacityAnimation
            {
                SourceOpacity = 0d,
                TargetOpacity = 1d,
                Duration = 150d
            });
            splashTrigger.ExitActions.Add(new ViewOpacityAnimation
            {
                SourceOpacity = 1d,
                TargetOpacity = 0d,
                Duration = 150d
            });
            splashTrigger.ExitActions.Add(new VisibilityAction
            {
                SourceVisibility = true,
                TargetVisibility = false,
                Delay = 150d
            });
            emptySplashView.Triggers.Add(splashTrigger);
            contentGrid.Children.Add(emptySplashView);
            rootLayout.Children.Add(contentGrid);

            var addButton = new ActionButton
            {
                Margin = new Thickness(20d, 10d),
                VerticalOptions = LayoutOptions.End
            };
            addButton.SetValue(ActionButton.IsActiveProperty, true);
            addButton.SetBinding(ActionButton.CaptionProperty, new TranslateExtension { Text = "AddWishItemButtonCaption" }.ProvideValue(null));
            addButton.Tapped += AddButton_Tapped;
            rootLayout.Children.Add(addButton);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("View", this);
            nameScope.RegisterName("TitleLabel", titleLabel);
            nameScope.RegisterName("CollectionView", collectionView);
            nameScope.RegisterName("ModernEmptySplashView", emptySplashView);
            nameScope.RegisterName("AddButton", addButton);

            View = this;
            TitleLabel = titleLabel;
            CollectionView = collectionView;
            this.ModernEmptySplashView = emptySplashView;
            AddButton = addButton;

            Content = rootLayout;
        }
    }
}
