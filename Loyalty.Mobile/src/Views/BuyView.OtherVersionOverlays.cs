/*
 * Defines the bindable properties that drive the buy screen's overlays and builds those overlays
 * once, on the first layout change, rather than up front. The handler adds a tinted, tap-catching
 * background grid to RootGrid, then adds the product evaluator and the reason picker from the
 * page's resource templates, yielding between steps. It ends by completing _initializationTask, so
 * code awaiting that task can rely on the overlay fields having been set.
 */
using Loyalty.Mobile.Elements;
using Loyalty.Mobile.Helpers;
using Loyalty.Mobile.Views.Effects;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BuyViewModel = Loyalty.Mobile.ViewModels.BuyViewModel;
using Easing = Xamarin.Forms.Easing;
using Grid = Xamarin.Forms.Grid;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyView : DisposableView
    {
        #region Bindable Properties
        /// <summary>
        /// The background grid built below binds to this one-way, so changing this value recolours
        /// the overlay without touching the grid.
        /// </summary>
        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty =
            BindableProperty.Create(nameof(DynamicTonnedBackgroundColor), typeof(Color), typeof(BuyView), null, BindingMode.OneWay);

        public static readonly BindableProperty IsProductEvaluatorVisibleProperty =
            BindableProperty.Create(nameof(IsProductEvaluatorVisible), typeof(bool), typeof(BuyView), null, BindingMode.OneWay,
                propertyChanged: IsProductEvaluatorVisiblePropertyChanged);

        public static readonly BindableProperty IsReasonPickerVisibleProperty =
            BindableProperty.Create(nameof(IsReasonPickerVisible), typeof(bool), typeof(BuyView), null, BindingMode.OneWay,
                propertyChanged: IsReasonPickerVisiblePropertyChanged);

        public static readonly BindableProperty IsLowEvaluationReasonExpanderVisibleProperty =
            BindableProperty.Create(nameof(IsLowEvaluationReasonExpanderVisible), typeof(bool), typeof(BuyView), false, BindingMode.OneWay,
                propertyChanged: IsLowEvaluationReasonExpanderVisiblePropertyChanged);
        #endregion
        private async void BuyView_LayoutChanged(object sender, EventArgs e)
        {
            // Unsubscribing first means the overlays are built only once, even though layout
            // changes repeat.
            LayoutChanged -= BuyView_LayoutChanged;

            // Each one-tick delay hands control back to the UI loop, which spreads overlay
            // construction over several passes.
            await Task.Delay(1);

            _tonedBackgroundGrid = new CustomViews.MotionActionGrid()
            {
                IsVisible = false,
            };
            _tonedBackgroundGrid.SetBinding(BackgroundColorProperty, new Binding(nameof(DynamicTonnedBackgroundColor), BindingMode.OneWay, source: this));
            _tonedBackgroundGrid.Effects.Add(new TapEffect());
            _tonedBackgroundGrid.OnPress += TonedBackgroundVGrid_OnPress;
            // This grid is added before the evaluator and picker, so it sits beneath them in
            // RootGrid's drawing order.
            RootGrid.Children.Add(_tonedBackgroundGrid);

            await Task.Delay(1);
            var view = Resources["ProductEvaluatorTemplate"] as DataTemplate;

            // If the resource is not a DataTemplate, the field stays unset and this step is
            // skipped.
            if (view != null)
            {
                _productEvaluator = (View)view.CreateContent();
                RootGrid.Children.Add(_productEvaluator);
            }

            await Task.Delay(1);
            var reasonPickerView = Resources["ReasonPickerTemplate"] as DataTemplate;

            if (reasonPickerView != null)
            {
                _reasonPicker = (View)reasonPickerView.CreateContent();

                RootGrid.Children.Add(_reasonPicker);
            }

            // TrySetResult does not throw if the task has already been completed.
            _initializationTask.TrySetResult(true);
        }
    }
}
