/*
 * Builds, in code, a draggable flyout for choosing a store, with a caption and a store picker
 * under an activity indicator in one grid. Its visibility is bound two-way to IsStorePickerVisible
 * on the element named "View", and its height follows the WorkAreaHeight of the enclosing
 * FeedbackView. The indicator fades in and out with the picker view model's IsLoading flag, and
 * selections are handed to StorePicker_OnSelected.
 */
using Autofac;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Enums;
using Shiny;
using Shiny.Notifications;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Loyalty.Mobile.Views
{
    public partial class FeedbackView : DisposableView
    {

        private View CreateStorePickerFlyout()
        {
            var flyout = new DraggableView();
            flyout.SetValue(DraggableView.IsDragEnabledProperty, true);
            flyout.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // TwoWay lets the flyout write back to IsStorePickerVisible when it is dragged or
            // snapped away, as well as react to it.
            flyout.SetBinding(FlyoutView.ShouldBeVisibleProperty,
                new Binding("IsStorePickerVisible", BindingMode.TwoWay, source: FindByName("View")));
            flyout.SetBinding(DraggableView.DesiredHeightProperty,
                new Binding("WorkAreaHeight",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(FeedbackView))));

            var caption = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            caption.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
            // ProvideValue is called with no service provider, and its result is applied as the
            // Text binding.
            caption.SetBinding(Label.TextProperty, new TranslateExtension { Text = "ChooseTheStoreCaption" }.ProvideValue(null));

            var storePicker = new StorePicker
            {
                AutomationId = "StorePicker",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // OneTime takes StorePickerViewModel once, so a later replacement of that property
            // never reaches the picker.
            storePicker.SetBinding(BindingContextProperty, new Binding("StorePickerViewModel", BindingMode.OneTime));
            // The cast throws if the resource found under this key is not a DataTemplate.
            storePicker.PresentationModeItemTemplate = (DataTemplate)FindResource("SelectionModeItemTemplate");
            storePicker.OnSelected += StorePicker_OnSelected;

            var pickerLayout = new StackLayout();
            pickerLayout.Children.Add(caption);
            pickerLayout.Children.Add(storePicker);

            var indicator = new ModernActivityIndicatorView();
            indicator.SetValue(ModernActivityIndicatorView.IndicatorVerticalOptionsProperty, LayoutOptions.CenterAndExpand);
            indicator.SetBinding(ModernActivityIndicatorView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));

            var loadingTrigger = new DataTrigger(typeof(ModernActivityIndicatorView))
            {
                Binding = new Binding("StorePickerViewModel.IsLoading", BindingMode.OneWay),
                Value = "True"
            };
            // Visibility is turned on before the fade from 0 to 1, so the fade is seen.
            loadingTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            loadingTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0d, TargetOpacity = 1d, Duration = 150d });
            loadingTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1d, TargetOpacity = 0d, Duration = 150d });
            // The 150 delay matches the fade-out duration, so the indicator is hidden only once it
            // has faded.
            loadingTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 150d });
            indicator.Triggers.Add(loadingTrigger);

            var content = new Grid();
            content.Children.Add(pickerLayout);
            // Added after the picker layout in the same grid cell, so the indicator draws on top
            // of it.
            content.Children.Add(indicator);

            flyout.SetValue(ContentView.ContentProperty, content);
            return flyout;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The page's own dictionary wins; the application dictionary is the fallback.
            return Application.Current.Resources[key];
        }
    }
}
