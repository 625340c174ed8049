/*
 * Builds the purchase history screen in code: it registers item templates, then lays out a
 * toolbar, chapter switch, month strip and snapping horizontal list, with fading overlays driven
 * by triggers.
 */
using Loyalty.Mobile.ViewModels.Buys;
using System;
using System.Collections.Generic;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Abstract;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.Views.Enums;
using Loyalty.Mobile.Views.Selectors;
using Xamarin.CommunityToolkit.Converters;

namespace Loyalty.Mobile.Views
{
    public partial class BuysHistoryView : DisposableView
    {
        /// <summary>
        /// Exit actions hide the view after a 150 ms delay so that the 150 ms fade-out finishes
        /// first.
        /// </summary>
        private void InitializeComponent()
        {
            var bonusTemplate = new DataTemplate(new BonusTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("BonusTemplate", bonusTemplate);

            var purchaseTemplate = new DataTemplate(new PurchaseTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("PurchaseTemplate", purchaseTemplate);

            var reportTemplate = new DataTemplate(new ReportTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("ReportTemplate", reportTemplate);

            var itemTemplateSelector = new BuysHistoryItemTemplateSelector
            {
                PurchaseTemplate = purchaseTemplate,
                BonusTemplate = bonusTemplate,
                ReportTemplate = reportTemplate
            };
            Resources.Add("BuysHistoryItemTemplateSelector", itemTemplateSelector);

            var monthFilterItemTemplate = new DataTemplate(new MonthFilterItemTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("MonthFilterItemTempalte", monthFilterItemTemplate);

            var dateRangeDataTemplate = new DataTemplate(new DateRangeTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("DateRangeDataTemplate", dateRangeDataTemplate);

            var dateChooserDataTemplate = new DataTemplate(new DateChooserTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("DateChooserDataTemplate", dateChooserDataTemplate);

            var dateRangeCollectionDataTemplate = new DataTemplate(new DateRangeCollectionTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("DateRangeCollectionDataTemplate", dateRangeCollectionDataTemplate);

            var chapterItemTemplate = new DataTemplate(new ChapterItemTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("ChapterItemTemplate", chapterItemTemplate);

            View = this;

            RootGrid = new Grid { RowSpacing = 0d };
            RootGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var contentStackLayout = new StackLayout
            {
                Spacing = 20d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var toolbarStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20d, 20d, 20d, 0d)
            };

            TitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            TitleLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
            TitleLabel.SetDynamicResource(Label.TextColorProperty, "LightBackgroundTitleColor");
            TitleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            toolbarStackLayout.Children.Add(TitleLabel);

            RemoveCalendarStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Opacity = 0d,
                IsVisible = false
            };
            var removeCalendarTap = new TapGestureRecognizer();
            removeCalendarTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SetMonthlyFilterCommand", BindingMode.OneTime));
            RemoveCalendarStackLayout.GestureRecognizers.Add(removeCalendarTap);

            var rangeFilterTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("FilterType", converter: new FilterTypeVisibilityConverter { FilterType = FilterType.Range }),
                Value = "True"
            };
            rangeFilterTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            rangeFilterTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0d, TargetOpacity = 1d, Duration = 150d });
            rangeFilterTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1d, TargetOpacity = 0d, Duration = 150d });
            rangeFilterTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 150d });
            RemoveCalendarStackLayout.Triggers.Add(rangeFilterTrigger);

            var removeCalendarSource = new OnPlatform<FileImageSource>();
            removeCalendarSource.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "Images/removecalendar.png" });
            removeCalendarSource.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "removecalendar.png" });
            var removeCalendarImage = new Image
            {
                AutomationId = "BuysHistoryViewImage1",
                WidthRequest = 25d,
                HeightRequest = 25d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            removeCalendarImage.Source = (FileImageSource)removeCalendarSource;
            RemoveCalendarStackLayout.Children.Add(removeCalendarImage);
            toolbarStackLayout.Children.Add(RemoveCalendarStackLayout);

            DateFromToStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Opacity = 0d
            };
            var dateRangeTap = new TapGestureRecognizer();
            dateRangeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowDateRangeCommand", BindingMode.OneTime));
            DateFromToStackLayout.GestureRecognizers.Add(dateRangeTap);

            var dateRangeVisibleTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsToolbaDateRangeVisible", BindingMode.OneWay, source: this),
                Value = "True"
            };
            dateRangeVisibleTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            dateRangeVisibleTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0d, TargetOpacity = 1d, Duration = 150d });
            DateFromToStackLayout.Triggers.Add(dateRangeVisibleTrigger);

            var searchSource = new OnPlatform<FileImageSource>();
            searchSource.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "Images/search_menu_item.png" });
            searchSource.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "search_menu_item.png" });
            var searchImage = new Image
            {
                AutomationId = "BuysHistoryViewImage1",
                WidthRequest = 50d,
                HeightRequest = 25d,
                Margin = new Thickness(0d),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            searchImage.Source = (FileImageSource)searchSource;
            DateFromToStackLayout.Children.Add(searchImage);
            toolbarStackLayout.Children.Add(DateFromToStackLayout);

            contentStackLayout.Children.Add(toolbarStackLayout);

            MainContentGrid = new Grid
            {
                RowSpacing = 0d,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MainContentGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,10,25,3,*"));

            ChaptersSwitch = new SwitchView
            {
                Margin = new Thickness(20d, 3d, 20d, 0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(ChaptersSwitch, 0);
            ChaptersSwitch.SetBinding(SwitchView.SelectedColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));
            ChaptersSwitch.SetDynamicResource(SwitchView.DeselectedColorProperty, "ItemCommonBackgroundColor");
            ChaptersSwitch.SetBinding(SwitchView.ItemsSourceProperty, new Binding("Chapters", BindingMode.OneWay));
            ChaptersSwitch.SetBinding(SwitchView.SelectedItemProperty, new Binding("SelectedChapter", BindingMode.TwoWay));
            ChaptersSwitch.ItemTemplate = chapterItemTemplate;
            ChaptersSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("Chapters", BindingMode.OneTime, new IsNotNullOrEmptyConverter()));
            MainContentGrid.Children.Add(ChaptersSwitch);

            MonthScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(MonthScrollView, 2);

            MonthStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill
            };
            MonthStackLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BuysHistory", BindingMode.OneWay, source: this));
            BindableLayout.SetItemTemplate(MonthStackLayout, monthFilterItemTemplate);
            MonthScrollView.Content = MonthStackLayout;
            MainContentGrid.Children.Add(MonthScrollView);

            ContentScrollableCollectionView = new CollectionView
            {
                HorizontalOptions = LayoutOptions.Fill,
                SelectionMode = SelectionMode.None,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(ContentScrollableCollectionView, 4);
            ContentScrollableCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("BuysHistory", BindingMode.OneWay, source: this));
            ContentScrollableCollectionView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            {
                SnapPointsType = SnapPointsType.MandatorySingle,
                SnapPointsAlignment = SnapPointsAlignment.Center
            };
            ContentScrollableCollectionView.ItemTemplate = new DataTemplate(new BuysHistoryItemTemplateLoader { root = this }.LoadDataTemplate);
            MainContentGrid.Children.Add(ContentScrollableCollectionView);

            contentStackLayout.Children.Add(MainContentGrid);
            RootGrid.Children.Add(contentStackLayout);

            ModernActivityIndicatorView = new ModernActivityIndicatorView();
            ModernActivityIndicatorView.SetBinding(ModernActivityIndicatorView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));

            var loadingTrigger = new DataTrigger(typeof(ModernActivityIndicatorView))
            {
                Binding = new Binding("IsChequeDetalizationLoading", BindingMode.OneWay),
                Value = "True"
            };
            loadingTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            loadingTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0d, TargetOpacity = 1d, Duration = 150d });
            loadingTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1d, TargetOpacity = 0d, Duration = 150d });
            loadingTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 150d });
            ModernActivityIndicatorView.Triggers.Add(loadingTrigger);
            RootGrid.Children.Add(ModernActivityIndicatorView);

            Content = RootGrid;
        }
    }
}
