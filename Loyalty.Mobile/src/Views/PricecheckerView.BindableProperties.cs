/*
 * Declares the price-checker view's bindable properties and does its one-time layout once the view
 * first gets a size. The size handler places the pancake view below the description label and
 * derives the work and scan area heights from the label's position in the root grid. It then adds
 * a tinted, tap-sensitive background grid and a store-selection draggable view to the root grid.
 * Finally it completes a task source, so code awaiting it knows these children are in place.
 */
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public partial class PricecheckerView : DisposableView
    {
        /// <summary>
        /// Every property here uses TwoWay binding, so values the view sets itself, such as the
        /// measured heights, flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty =
            BindableProperty.Create(nameof(DynamicTonnedBackgroundColor), typeof(Color), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The five boolean properties that register a propertyChanged callback route each new
        /// value through a static handler.
        /// </summary>
        public static readonly BindableProperty IsTonnedBackgroundVisibleProperty =
            BindableProperty.Create(nameof(IsTonnedBackgroundVisible), typeof(bool), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsTonnedBackgroundVisiblePropertyChanged);

        public static readonly BindableProperty IsStorePickerVisibleProperty =
            BindableProperty.Create(nameof(IsStorePickerVisible), typeof(bool), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsStorePickerVisiblePropertyChanged);

        public static readonly BindableProperty IsPriceCheckSucceededResultVisibleProperty =
           BindableProperty.Create(nameof(IsPriceCheckSucceededResultVisible), typeof(bool), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsPriceCheckSucceededResultVisiblePropertyChanged);

        /// <summary>
        /// Set by View_SizeChanged rather than by layout code, and pushed back to the binding
        /// source.
        /// </summary>
        public static readonly BindableProperty WorkAreaHeightProperty =
            BindableProperty.Create(nameof(WorkAreaHeight), typeof(double), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ScanAreaHeightProperty =
            BindableProperty.Create(nameof(ScanAreaHeight), typeof(double), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ScanCodeCommandProperty =
            BindableProperty.Create(nameof(ScanCodeCommand), typeof(System.Windows.Input.ICommand), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CheckPriceCommandProperty =
            BindableProperty.Create(nameof(CheckPriceCommand), typeof(System.Windows.Input.ICommand), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty HighlightedWidthProperty =
            BindableProperty.Create(nameof(HighlightedWidth), typeof(double), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty HighlightedHeightProperty =
            BindableProperty.Create(nameof(HighlightedHeight), typeof(double), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IsPriceCheckFailedResultVisibleProperty =
            BindableProperty.Create(nameof(IsPriceCheckFailedResultVisible), typeof(bool), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsPriceCheckFailedResultVisiblePropertyChanged);

        public static readonly BindableProperty IsCameraPermissionReceivedProperty =
            BindableProperty.Create(nameof(IsCameraPermissionReceived), typeof(bool), typeof(PricecheckerView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsCameraPermissionReceivedPropertyChanged);

        async void View_SizeChanged(object sender, EventArgs e)
        {
            // Unsubscribing first makes the layout run once only; otherwise every later resize
            // would add another background grid and store picker.
            SizeChanged -= View_SizeChanged;

            PancakeView.TranslationY = DescriptionLabel.Bounds.Bottom;
            // Item2 of the returned pair is used as the label's vertical offset within RootGrid.
            var descriptionLabelXValues = GetCoordRelToParent(DescriptionLabel, RootGrid);
            // Work area is the scan area less the label's height; for example, a grid height
            // of 800, a label Y of 100 and a label height of 50 give a work area of 650 and a
            // scan area of 700.
            WorkAreaHeight = RootGrid.Height - (descriptionLabelXValues.Item2 + DescriptionLabel.Height);
            ScanAreaHeight = RootGrid.Height - descriptionLabelXValues.Item2;

            // Yields once before continuing; ConfigureAwait(true) resumes on the captured context,
            // where the following UI changes are made.
            await Task.Delay(1).ConfigureAwait(true);

            // Starts hidden, so it does not cover the view until made visible.
            _tonedBackgroundGrid = new MotionActionGrid { IsVisible = false };

            // The grid's background tracks DynamicTonnedBackgroundColor, with this view as the
            // binding source.
            _tonedBackgroundGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(DynamicTonnedBackgroundColor), BindingMode.TwoWay, source: this));
            _tonedBackgroundGrid.Effects.Add(new TapEffect());
            _tonedBackgroundGrid.OnPress += TonedBackgroundVGrid_OnPress;

            // Later grid children draw above earlier ones, so this grid overlays the existing
            // content.
            RootGrid.Children.Add(_tonedBackgroundGrid);

            await Task.Delay(1).ConfigureAwait(true);

            // If the resource is missing or does not produce a DraggableView, nothing is added and
            // the field stays unset, but the task source below still completes.
            if (Resources["StoreSelectTemplate"] is DataTemplate selectStoreTemplate)
            {
                if (selectStoreTemplate.CreateContent() is DraggableView selectStoreDraggableView)
                {
                    _selectStoreDraggableView = selectStoreDraggableView;

                    RootGrid.Children.Add(selectStoreDraggableView);
                }
            }

            // TrySetResult does not throw if the task was already completed.
            _rootGridAddChildrenInitiallyTaskSource.TrySetResult(true);
        }
    }
}
