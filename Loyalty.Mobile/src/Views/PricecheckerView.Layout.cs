/*
 * Builds the price checker page's view tree in code, binding it to the associated view model: a
 * title, a toolbar-colored description band, store selection, camera-permission or scan buttons,
 * and an empty splash that fades in and out with IsSplashVisible.
 */
using System;
using System.ComponentModel;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class PricecheckerView : DisposableView
    {
        private PricecheckerView View;
        private Grid RootGrid;
        private Grid MainContentGrid;
        private StackLayout DescriptionLayout;
        private Label DescriptionLabel;
        private BoxView DescriptionBoxView;
        private Xamarin.Forms.PancakeView.PancakeView PancakeView;
        private ScrollView MainScrollView;
        private Label SelectStoreLabel;
        private Grid SelectedStoreActionGrid;
        private StackLayout CameraPermissionStackLayout;
        private ActionButton GetCameraPermissionButton;
        private StackLayout ScanStackLayout;
        private ActionButton ScanButton;

        /// <summary>
        /// A spacer in the scroll content copies the description label's height, so the scrolled
        /// content starts below the description band.
        /// </summary>
        private void InitializeComponent()
        {
            View = this;
            NameScope.SetNameScope(this, new NameScope());
            NameScope.GetNameScope(this).RegisterName("View", this);

            Resources.Add("StoreSelectTemplate", new DataTemplate(LoadStoreSelectTemplate));
            Resources.Add("SelectionModeItemTemplate", new DataTemplate(LoadSelectionModeItemTemplate));
            Resources.Add("PriceCheckSucceededResultTemplate", new DataTemplate(LoadPriceCheckSucceededResultTemplate));
            Resources.Add("PriceCheckFailedResultTemplate", new DataTemplate(LoadPriceCheckFailedResultTemplate));

            RootGrid = new Grid();
            RootGrid.SetBinding(BindingContextProperty, new Binding("AssociatedViewModel", BindingMode.OneTime));
            RootGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));

            var mainStackLayout = new StackLayout
            {
                Spacing = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = new Thickness(20, 0),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            titleLabel.SetDynamicResource(StyleProperty, "BoldLabelStyle");
            titleLabel.SetBinding(Label.TextColorProperty, new Binding("CustomerProvider.ToolbarTextColor", BindingMode.OneTime));
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneTime));
            mainStackLayout.Children.Add(titleLabel);

            MainContentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = true
            };

            DescriptionLayout = new StackLayout
            {
                Spacing = 0
            };

            DescriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 16,
                Padding = new Thickness(20, 0, 20, 20)
            };
            DescriptionLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));
            DescriptionLabel.SetBinding(Label.TextProperty, new Binding("Description", BindingMode.OneTime));
            DescriptionLabel.SetDynamicResource(StyleProperty, "RegularLabelStyle");
            DescriptionLabel.SetBinding(Label.TextColorProperty, new Binding("CustomerProvider.ToolbarTextColor", BindingMode.OneTime));
            DescriptionLayout.Children.Add(DescriptionLabel);

            DescriptionBoxView = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 20
            };
            DescriptionBoxView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));
            DescriptionLayout.Children.Add(DescriptionBoxView);
            MainContentGrid.Children.Add(DescriptionLayout);

            PancakeView = new Xamarin.Forms.PancakeView.PancakeView
            {
                CornerRadius = new CornerRadius(20, 20, 0, 0)
            };
            PancakeView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            MainContentGrid.Children.Add(PancakeView);

            MainScrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            MainScrollView.Scrolled += ScrollView_Scrolled;

            var contentStackLayout = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 15
            };

            var descriptionSpacerGrid = new Grid();
            descriptionSpacerGrid.SetBinding(HeightRequestProperty, new Binding("Height", source: DescriptionLabel));
            contentStackLayout.Children.Add(descriptionSpacerGrid);

            var storeStackLayout = new StackLayout
            {
                Spacing = 15
            };
            storeStackLayout.SetBinding(IsVisibleProperty, new Binding("IsSplashVisible", BindingMode.OneWay, new InvertedBoolConverter()));

            var selectedStoreCaptionLabel = new Label();
            selectedStoreCaptionLabel.SetDynamicResource(StyleProperty, "16SpecificColorBoldLabelStyle");
            selectedStoreCaptionLabel.SetBinding(Label.TextProperty, new Binding("SelectedStoreCaption", BindingMode.OneTime));
            storeStackLayout.Children.Add(selectedStoreCaptionLabel);

            SelectStoreLabel = new Label
            {
                TextDecorations = TextDecorations.Underline
            };
            SelectStoreLabel.SetDynamicResource(StyleProperty, "16ReferenceColorRegularLabelStyle");
            SelectStoreLabel.SetBinding(Label.TextProperty, new Binding("StoreInfoViewModel.Address", BindingMode.OneWay));
            var selectStoreTapGestureRecognizer = new TapGestureRecognizer();
            selectStoreTapGestureRecognizer.Tapped += PointTheStoreLabel_Tapped;
            SelectStoreLabel.GestureRecognizers.Add(selectStoreTapGestureRecognizer);
            storeStackLayout.Children.Add(SelectStoreLabel);
            contentStackLayout.Children.Add(storeStackLayout);

            SelectedStoreActionGrid = new Grid
            {
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            SelectedStoreActionGrid.SetBinding(IsVisibleProperty, new Binding("IsSplashVisible", BindingMode.OneWay, new InvertedBoolConverter()));

            CameraPermissionStackLayout = new StackLayout();
            CameraPermissionStackLayout.SetBinding(IsVisibleProperty, new Binding("GetCameraPermissionCommandCanExecute"));

            var cameraPermissionLabel = new Label
            {
                AutomationId = "Label6",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 0)
            };
            cameraPermissionLabel.SetDynamicResource(StyleProperty, "13CaptionColorRegularLabelStyle");
            cameraPermissionLabel.SetBinding(Label.TextProperty, new Binding("CameraPermissionDescription", BindingMode.OneTime));
            CameraPermissionStackLayout.Children.Add(cameraPermissionLabel);

            GetCameraPermissionButton = new ActionButton();
            GetCameraPermissionButton.SetBinding(ActionButton.CaptionProperty, new Binding("GetPermissionButtonCaption", BindingMode.OneTime));
            GetCameraPermissionButton.SetBinding(ActionButton.IsActiveProperty, new Binding("GetCameraPermissionCommandCanExecute", BindingMode.OneWay));
            GetCameraPermissionButton.SetBinding(ActionButton.CommandProperty, new Binding("GetCameraPermissionCommand", BindingMode.OneWay));
            CameraPermissionStackLayout.Children.Add(GetCameraPermissionButton);
            SelectedStoreActionGrid.Children.Add(CameraPermissionStackLayout);

            ScanStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End
            };
            ScanStackLayout.SetBinding(IsVisibleProperty, new Binding("ScanCodeCommandCanExecute"));

            ScanButton = new ActionButton();
            ScanButton.SetBinding(ActionButton.CaptionProperty, new Binding("ScanCodeButtonCaption", BindingMode.OneTime));
            ScanButton.SetBinding(ActionButton.IsActiveProperty, new Binding("ScanCodeCommandCanExecute", BindingMode.OneWay));
            ScanButton.Tapped += ScanBarButton_Tapped;
            ScanStackLayout.Children.Add(ScanButton);
            SelectedStoreActionGrid.Children.Add(ScanStackLayout);
            contentStackLayout.Children.Add(SelectedStoreActionGrid);

            var emptySplashView = new ModernEmptySplashView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            emptySplashView.SetBinding(ModernEmptySplashView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));

            var splashVisibleTrigger = new DataTrigger(typeof(ModernEmptySplashView))
            {
                Binding = new Binding("IsSplashVisible", BindingMode.OneWay),
                Value = "True"
            };
            splashVisibleTrigger.EnterActions.Add(new VisibilityAction
            {
                SourceVisibility = false,
                TargetVisibility = true
            });
            splashVisibleTrigger.EnterActions.Add(new ViewOpacityAnimation
            {
                SourceOpacity = 0,
                TargetOpacity = 1,
                Duration = 150
            });
            splashVisibleTrigger.ExitActions.Add(new ViewOpacityAnimation
            {
                SourceOpacity = 1,
                TargetOpacity = 0,
                Duration = 150
            });
            splashVisibleTrigger.ExitActions.Add(new VisibilityAction
            {
                SourceVisibility = true,
                TargetVisibility = false,
                Delay = 150
            });
            emptySplashView.Triggers.Add(splashVisibleTrigger);
            contentStackLayout.Children.Add(emptySplashView);

            MainScrollView.Content = contentStackLayout;
            MainContentGrid.Children.Add(MainScrollView);
            mainStackLayout.Children.Add(MainContentGrid);
            RootGrid.Children.Add(mainStackLayout);

            Content = RootGrid;
        }
    }
}
