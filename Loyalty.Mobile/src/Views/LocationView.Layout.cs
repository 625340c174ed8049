/*
 * Builds the store page in code: it registers named templates as resources, then lays out a header
 * row with trigger-faded filter and favorites buttons over a body that stacks a toolbar, a search
 * box and overlapping content views bound to AssociatedViewModel.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        private void InitializeComponent()
        {
            View = this;
            NameScope.SetNameScope(this, new NameScope());
            NameScope.GetNameScope(this).RegisterName("View", this);

            var nameAvailableStoreTemplate = new ControlTemplate();
            var nameAvailableStoreLoader = new NameAvailableStoreTemplateLoader { parentValues = new object[] { nameAvailableStoreTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)nameAvailableStoreTemplate).LoadTemplate = nameAvailableStoreLoader.LoadDataTemplate;
            Resources.Add("NameAvailableStoreTemplate", nameAvailableStoreTemplate);

            var nameUnavailableStoreTemplate = new ControlTemplate();
            var nameUnavailableStoreLoader = new NameUnavailableStoreTemplateLoader { parentValues = new object[] { nameUnavailableStoreTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)nameUnavailableStoreTemplate).LoadTemplate = nameUnavailableStoreLoader.LoadDataTemplate;
            Resources.Add("NameUnavailableStoreTemplate", nameUnavailableStoreTemplate);

            var storeItemCollectionTemplate = new DataTemplate();
            var storeItemCollectionLoader = new StoreItemCollectionTemplateLoader { parentValues = new object[] { storeItemCollectionTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)storeItemCollectionTemplate).LoadTemplate = storeItemCollectionLoader.LoadDataTemplate;
            Resources.Add("StoreItemCollectionTemplate", storeItemCollectionTemplate);

            var storeDataTemplate = new DataTemplate();
            var storeDataLoader = new StoreDataTemplateLoader { parentValues = new object[] { storeDataTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)storeDataTemplate).LoadTemplate = storeDataLoader.LoadDataTemplate;
            Resources.Add("StoreDataTemplate", storeDataTemplate);

            var searchTemplate = new DataTemplate();
            var searchLoader = new SearchTemplateLoader { parentValues = new object[] { searchTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)searchTemplate).LoadTemplate = searchLoader.LoadDataTemplate;
            Resources.Add("SearchTemplate", searchTemplate);

            var filterTemplate = new DataTemplate();
            var filterLoader = new FilterTemplateLoader { parentValues = new object[] { filterTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)filterTemplate).LoadTemplate = filterLoader.LoadDataTemplate;
            Resources.Add("FilterTemplate", filterTemplate);

            var locationPickerTemplate = new DataTemplate();
            var locationPickerLoader = new LocationPickerTemplateLoader { parentValues = new object[] { locationPickerTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)locationPickerTemplate).LoadTemplate = locationPickerLoader.LoadDataTemplate;
            Resources.Add("LocationPickerTemplate", locationPickerTemplate);

            var storeCollectionTemplate = new DataTemplate();
            var storeCollectionLoader = new StoreCollectionTemplateLoader { parentValues = new object[] { storeCollectionTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)storeCollectionTemplate).LoadTemplate = storeCollectionLoader.LoadDataTemplate;
            Resources.Add("StoreCollectionTemplate", storeCollectionTemplate);

            var storeLocationTemplate = new DataTemplate();
            var storeLocationLoader = new StoreLocationTemplateLoader { parentValues = new object[] { storeLocationTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)storeLocationTemplate).LoadTemplate = storeLocationLoader.LoadDataTemplate;
            Resources.Add("StoreLocationTemplate", storeLocationTemplate);

            var splashTemplate = new DataTemplate();
            var splashLoader = new SplashTemplateLoader { parentValues = new object[] { splashTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)splashTemplate).LoadTemplate = splashLoader.LoadDataTemplate;
            Resources.Add("SplashTemplate", splashTemplate);

            var chapterItemTemplate = new DataTemplate();
            var chapterItemLoader = new ChapterItemTemplateLoader { parentValues = new object[] { chapterItemTemplate, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)chapterItemTemplate).LoadTemplate = chapterItemLoader.LoadDataTemplate;
            Resources.Add("ChapterItemTemplate", chapterItemTemplate);

            var outerGrid = new Grid
            {
                AutomationId = "StoresPageGrid1",
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            outerGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("AssociatedViewModel"));
            outerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var headerLayout = new StackLayout
            {
                AutomationId = "GiftViewStackLayout1",
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Padding = new Thickness(20, 0, 10, 0)
            };
            Grid.SetRow(headerLayout, 0);
            headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            TitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            TitleLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
            TitleLabel.SetDynamicResource(Label.TextColorProperty, "SpecificColor");
            TitleLabel.SetBinding(Label.TextProperty, Translate("Stores"));
            TitleLabel.Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 5) : new Thickness(0);
            headerLayout.Children.Add(TitleLabel);

            var filterButton = new StackLayout
            {
                Opacity = 0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            var filterTap = new TapGestureRecognizer();
            filterTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ChangePositioningFilterVisibilityCommand", BindingMode.OneTime));
            filterButton.GestureRecognizers.Add(filterTap);
            var filterTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsStoreFilterAvailable", BindingMode.OneWay),
                Value = "True"
            };
            filterTrigger.EnterActions.Add(new OpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 250 });
            filterTrigger.EnterActions.Add(new InputTransparentAction { SourceInputTransparent = true, TargetInputTransparent = false });
            filterTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            filterTrigger.ExitActions.Add(new OpacityAnimation { SourceOpacity = 1, TargetOpacity = 0, Duration = 250 });
            filterTrigger.ExitActions.Add(new InputTransparentAction { SourceInputTransparent = false, TargetInputTransparent = true });
            filterTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 250 });
            filterButton.Triggers.Add(filterTrigger);
            filterButton.Children.Add(new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true,
                Source = PlatformImage("Images/funnel.png", "funnel.png")
            });
            headerLayout.Children.Add(filterButton);

            var favoritesButton = new StackLayout
            {
                AutomationId = "StoresPageRightToolbarViewTemplateGrid",
                Opacity = 0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            var favoritesTap = new TapGestureRecognizer();
            favoritesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowFavoriteStoresCommand", BindingMode.OneTime));
            favoritesTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("IsBarIconStar", BindingMode.OneWay));
            favoritesButton.GestureRecognizers.Add(favoritesTap);
            var favoritesTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsStoreFilterAvailable", BindingMode.OneWay),
                Value = "True"
            };
            favoritesTrigger.EnterActions.Add(new OpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 250 });
            favoritesTrigger.EnterActions.Add(new InputTransparentAction { SourceInputTransparent = true, TargetInputTransparent = false });
            favoritesTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            favoritesTrigger.ExitActions.Add(new OpacityAnimation { SourceOpacity = 1, TargetOpacity = 0, Duration = 250 });
            favoritesTrigger.ExitActions.Add(new InputTransparentAction { SourceInputTransparent = false, TargetInputTransparent = true });
            favoritesTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 250 });
            favoritesButton.Triggers.Add(favoritesTrigger);

            var starImage = new Image
            {
                AutomationId = "StoresPageRightToolbarViewTemplateImage",
                WidthRequest = 20,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            var starSelectedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsBarIconStar", BindingMode.OneWay),
                Value = "True"
            };
            starSelectedTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = PlatformImage("Images/star_green_selected.png", "star_green_selected.png")
            });
            starImage.Triggers.Add(starSelectedTrigger);
            var starUnselectedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsBarIconStar", BindingMode.OneWay),
                Value = "False"
            };
            starUnselectedTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = PlatformImage("Images/star_gray_unselected.png", "star_gray_unselected.png")
            });
            starImage.Triggers.Add(starUnselectedTrigger);
            favoritesButton.Children.Add(starImage);
            headerLayout.Children.Add(favoritesButton);
            outerGrid.Children.Add(headerLayout);

            RootGrid = new Grid
            {
                RowSpacing = 10,
                Padding = new Thickness(0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(RootGrid, 1);

            StoreLocationContentView = new ContentView { InputTransparent = true };
            Grid.SetRow(StoreLocationContentView, 2);
            RootGrid.Children.Add(StoreLocationContentView);

            StoreCollectionContentView = new ContentView { Padding = new Thickness(10, 20, 10, 0) };
            Grid.SetRow(StoreCollectionContentView, 2);
            RootGrid.Children.Add(StoreCollectionContentView);

            var searchFrame = new Frame
            {
                AutomationId = "StoresPageSearchByStringFrame1",
                CornerRadius = 10,
                HasShadow = false,
                Padding = new Thickness(10, 5),
                Margin = new Thickness(20, 5)
            };
            Grid.SetRow(searchFrame, 1);
            searchFrame.SetDynamicResource(Frame.BorderColorProperty, "FrameBorderColor");

            var searchGrid = new Grid
            {
                AutomationId = "StoresPageSearchByStringGrid3",
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var searchImage = new Image
            {
                AutomationId = "StoresPageSearchByStringImage1",
                WidthRequest = 17,
                HeightRequest = 17,
                Opacity = 0.3,
                Source = PlatformImage("Images/search.png", "search.png")
            };
            Grid.SetColumn(searchImage, 0);
            searchGrid.Children.Add(searchImage);

            SearchEntry = new NonBorderedEntry
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(SearchEntry, 1);
            SearchEntry.SetDynamicResource(Entry.TextColorProperty, "SpecificColor");
            SearchEntry.SetBinding(Entry.PlaceholderProperty, Translate("StoreSearch"));
            SearchEntry.SetDynamicResource(Entry.PlaceholderColorProperty, "FrameBorderColor");
            SearchEntry.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularEntryStyle");
            SearchEntry.ReturnType = ReturnType.Done;
            SearchEntry.SetBinding(Entry.TextProperty, new Binding("SearchValue", BindingMode.TwoWay));
            searchGrid.Children.Add(SearchEntry);

            var clearButton = new Grid
            {
                Margin = new Thickness(0, 0, 5, 0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetColumn(clearButton, 2);
            clearButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", BindingMode.OneWay, new IsNotNullOrEmptyConverter(), source: SearchEntry));
            var clearTap = new TapGestureRecognizer();
            clearTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearFilterParameterCommand", BindingMode.OneTime));
            clearButton.GestureRecognizers.Add(clearTap);
            clearButton.Children.Add(new Image
            {
                WidthRequest = 17,
                HeightRequest = 17,
                Source = PlatformImage("Images/close_black.png", "close_black.png")
            });
            searchGrid.Children.Add(clearButton);
            searchFrame.Content = searchGrid;
            RootGrid.Children.Add(searchFrame);

            CustomToolbar = new SwitchView
            {
                AutomationId = "StoresPageCustomToolbar1",
                Margin = new Thickness(20, 3, 20, 0),
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(CustomToolbar, 0);
            CustomToolbar.SetBinding(SwitchView.SelectedColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));
            CustomToolbar.SetDynamicResource(SwitchView.DeselectedColorProperty, "ItemCommonBackgroundColor");
            CustomToolbar.SetBinding(SwitchView.ItemsSourceProperty, new Binding("Chapters", BindingMode.OneWay));
            CustomToolbar.SetBinding(SwitchView.SelectedItemProperty, new Binding("CurrentChapter", BindingMode.TwoWay));
            CustomToolbar.ItemTemplate = chapterItemTemplate;
            RootGrid.Children.Add(CustomToolbar);

            SplashContentView = new ContentView();
            Grid.SetRow(SplashContentView, 2);
            RootGrid.Children.Add(SplashContentView);

            ModernActivityIndicatorView = new ModernActivityIndicatorView();
            Grid.SetRow(ModernActivityIndicatorView, 1);
            Grid.SetRowSpan(ModernActivityIndicatorView, 2);
            ModernActivityIndicatorView.SetBinding(Loyalty.Mobile.Views.ModernActivityIndicatorView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));
            var loadingTrigger = new DataTrigger(typeof(ModernActivityIndicatorView))
            {
                Binding = new Binding("IsLoading", BindingMode.OneWay),
                Value = "True"
            };
            loadingTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            loadingTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 150 });
            loadingTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1, TargetOpacity = 0, Duration = 150 });
            loadingTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 150 });
            ModernActivityIndicatorView.Triggers.Add(loadingTrigger);
            RootGrid.Children.Add(ModernActivityIndicatorView);

            outerGrid.Children.Add(RootGrid);
            Content = outerGrid;
        }

        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static ImageSource PlatformImage(string iosFile, string androidFile)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return ImageSource.FromFile(iosFile);
            if (Device.RuntimePlatform == Device.Android)
                return ImageSource.FromFile(androidFile);
            // Platforms other than iOS and Android get no image.
            return null;
        }
    }
}
