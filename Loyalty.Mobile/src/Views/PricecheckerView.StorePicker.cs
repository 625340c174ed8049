/*
 * Builds the data template for the price checker's store-picker flyout and looks up static
 * resources for it. The template produces a draggable panel that snaps down. Its visibility is
 * bound to IsStorePickerVisible on the element named "View", and its height follows WorkAreaHeight
 * of the enclosing PricecheckerView. Inside, a grid lays a loading indicator over a caption and a
 * store picker, and the indicator fades in and out with StorePickerViewModel.IsLoading. Picks from
 * the picker go to StorePicker_OnSelected.
 */
using System;
using Autofac;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class PricecheckerView : DisposableView
    {

        private DataTemplate CreateStorePickerFlyoutTemplate()
        {
            // Each instantiation of the template runs this factory, building a fresh view tree and
            // subscribing the handler on that tree's own picker.
            return new DataTemplate(() =>
            {
                var draggableView = new DraggableView();
                draggableView.SetValue(DraggableView.IsDragEnabledProperty, true);
                draggableView.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
                // TwoWay lets the flyout write its visibility back to the source property, not
                // only read it.
                draggableView.SetBinding(FlyoutView.ShouldBeVisibleProperty,
                    new Binding("IsStorePickerVisible", BindingMode.TwoWay, source: FindByName("View")));
                draggableView.SetBinding(DraggableView.DesiredHeightProperty,
                    new Binding("WorkAreaHeight",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(PricecheckerView))));

                var captionLabel = new Label();
                captionLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
                captionLabel.SetBinding(Label.TextProperty, new Binding("ChooseTheStoreCaption", BindingMode.OneTime));
                captionLabel.VerticalOptions = LayoutOptions.Center;
                captionLabel.HorizontalOptions = LayoutOptions.Center;
                captionLabel.HorizontalTextAlignment = TextAlignment.Center;

                var storePicker = new StorePicker
                {
                    AutomationId = "StorePicker",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The picker's BindingContext becomes StorePickerViewModel, read once from the
                // context the template inherits.
                storePicker.SetBinding(BindableObject.BindingContextProperty, new Binding("StorePickerViewModel", BindingMode.OneTime));
                // The cast throws if the resource under this key is not a DataTemplate.
                storePicker.PresentationModeItemTemplate = (DataTemplate)FindStaticResource("SelectionModeItemTemplate");
                storePicker.OnSelected += StorePicker_OnSelected;

                var stackLayout = new StackLayout();
                stackLayout.Children.Add(captionLabel);
                stackLayout.Children.Add(storePicker);

                var activityIndicator = new ModernActivityIndicatorView();
                activityIndicator.SetValue(ModernActivityIndicatorView.IndicatorVerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                activityIndicator.SetBinding(ModernActivityIndicatorView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));

                var loadingTrigger = new DataTrigger(typeof(ModernActivityIndicatorView))
                {
                    Binding = new Binding("StorePickerViewModel.IsLoading", BindingMode.OneWay),
                    Value = "True"
                };
                // Visibility is switched on before the fade-in, so the fade is seen.
                loadingTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
                loadingTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0d, TargetOpacity = 1d, Duration = 150d });
                loadingTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1d, TargetOpacity = 0d, Duration = 150d });
                // The delay matches the fade duration, so the indicator is hidden only after it
                // has faded out.
                loadingTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 150d });
                activityIndicator.Triggers.Add(loadingTrigger);

                // Both children share the grid's single cell, and the indicator, added last, is
                // drawn over the picker.
                var grid = new Grid();
                grid.Children.Add(stackLayout);
                grid.Children.Add(activityIndicator);

                draggableView.SetValue(ContentView.ContentProperty, grid);
                return draggableView;
            });
        }

        private object FindStaticResource(string key)
        {
            // The view's own resources take precedence over the application's.
            if (Resources.TryGetValue(key, out var value)) return value;
            // If neither dictionary has the key, the indexer throws instead of returning null.
            return Application.Current.Resources[key];
        }
    }
}
