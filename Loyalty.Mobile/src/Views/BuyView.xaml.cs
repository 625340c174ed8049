/*
 * Drives the overlays of a purchase page: a product evaluation panel, a reason picker and a
 * collapsible reason section, each shown and hidden through a bindable property bound TwoWay to
 * ProductEvaluationViewModel. The first layout pass that finds the panel also finds the dimmed
 * background and the back arrow. After 800 ms it hides the panel and picker and completes
 * _initializationTask, which the reason-section handler waits on before measuring. Showing the
 * panel fades the dim layer in and lifts the activity indicator above it; hiding it fades the
 * layer out and closes the picker without sliding the panel back. Dispose undoes the bindings and
 * handlers and disposes the child views.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyView : DisposableView
    {
        /// <summary>
        /// Null until a layout pass finds ProductEvaluator; once set, it also stops
        /// BuyView_LayoutChanged from running its setup again.
        /// </summary>
        private View _productEvaluator;
        private View _reasonPicker;
        /// <summary>
        /// Set only when the panel is shown and the indicator has to be moved to the top; otherwise
        /// Dispose has nothing to dispose here.
        /// </summary>
        private View _activityIndicator;
        /// <summary>
        /// Dimming layer behind the panel, looked up by AutomationId TonedBackground; pressing it
        /// hides the panel.
        /// </summary>
        private CustomViews.MotionActionGrid _tonedBackgroundGrid;

        public BuyView()
        {
            // Created before the bindings below, whose expander handler awaits this task.
            _initializationTask = new TaskCompletionSource<bool>();

            // Keeps DynamicTonnedBackgroundColor following the TonnedBackgroundColor resource; the
            // dim layer later binds its BackgroundColor to this property.
            SetDynamicResource(DynamicTonnedBackgroundColorProperty, "TonnedBackgroundColor");

            InitializeComponent();
            InitializeChequeLineTemplate();
            // Built in code and appended after the XAML content, so it comes later in
            // RootGrid.Children.
            _reasonPicker = (View)CreateReasonPicker();
            RootGrid.Children.Add(_reasonPicker);

            // TwoWay: the panel and a tap on the dimmed page write its visibility back here, which would drop a one-way binding.
            SetBinding(IsProductEvaluatorVisibleProperty, new Binding("ProductEvaluationViewModel.IsProductEvaluatorVisible", BindingMode.TwoWay));
            SetBinding(IsLowEvaluationReasonExpanderVisibleProperty, new Binding("ProductEvaluationViewModel.IsLowEvaluationReasonExpanderVisible", BindingMode.TwoWay));
            // TwoWay too: the picker writes its visibility back here, which would drop a one-way binding.
            SetBinding(IsReasonPickerVisibleProperty, new Binding("ProductEvaluationViewModel.IsLowEvaluationReasonPickerVisible", BindingMode.TwoWay));

            // Setup waits for layout because ProductEvaluator and the named children are looked up
            // only then.
            LayoutChanged += BuyView_LayoutChanged;
        }

        /// <summary>
        /// Completed once the initial hide has run;
        /// IsLowEvaluationReasonExpanderVisiblePropertyChanged awaits it so its measuring happens
        /// afterwards.
        /// </summary>
        private TaskCompletionSource<bool> _initializationTask;
        private async void BuyView_LayoutChanged(object sender, EventArgs e)
        {
            // Layout fires repeatedly; the field is assigned before the await below, so every
            // later pass returns here and the delay, hide and SetResult run once.
            if (_productEvaluator != null)
                return;

            _productEvaluator = ProductEvaluator;

            if (_productEvaluator != null)
            {
                _tonedBackgroundGrid = GetChild<CustomViews.MotionActionGrid>(RootGrid, "TonedBackground");

                var backArrow = GetChild<Image>(RootGrid, "BackArrow");

                if (backArrow != null)
                {
                    var backArrowTapGestureRecognizer = new TapGestureRecognizer();
                    backArrowTapGestureRecognizer.Tapped += BackArrow_Tapped;
                    backArrow.GestureRecognizers.Add(backArrowTapGestureRecognizer);
                }

                _tonedBackgroundGrid.SetBinding(BackgroundColorProperty, new Binding("DynamicTonnedBackgroundColor", source: this));

                _tonedBackgroundGrid.OnPress += TonedBackgroundVGrid_OnPress;
            }

            // The panel and picker stay in the visual tree for 800 ms before being hidden; only
            // then is any waiting expander animation released.
            await Task.Delay(800);

            _productEvaluator.IsVisible = false;
            _reasonPicker.IsVisible = false;

            _initializationTask.SetResult(true);
        }

        private void BackArrow_Tapped(object sender, EventArgs e)
        {
            ViewNavigation.Instance.BackwardAsync(1);
        }

        private void TonedBackgroundVGrid_OnPress(object sender, EventArgs e)
        {
            SetValue(IsProductEvaluatorVisibleProperty, false);
        }

        /// <summary>
        /// Depth-first search, in Children order, for the first descendant of type T whose
        /// AutomationId equals name. A Layout root is not itself tested, a non-layout root is, and
        /// a null root or no match yields null. For example, GetChild&lt;Image&gt;(RootGrid,
        /// "BackArrow") descends into each nested layout before moving on to the next sibling.
        /// </summary>
        private T GetChild<T>(View rootView, string name) where T : View
        {
            if (rootView is Layout layout)
            {
                foreach (View child in layout.Children)
                {
                    if (child is T typedChild && child.AutomationId == name)
                        return typedChild;

                    var result = GetChild<T>(child, name);

                    if (result != null)
                        return result;
                }
            }
            else if (rootView is T typedRoot && rootView.AutomationId == name)
            {
                return typedRoot;
            }

            return default;
        }

        #region Bindable Properties

        #region DynamicTonnedBackgroundColor Property

        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty = BindableProperty.Create(
            nameof(DynamicTonnedBackgroundColor),
            typeof(Color),
            typeof(BuyView));

        public Color DynamicTonnedBackgroundColor
        {
            get => (Color)GetValue(DynamicTonnedBackgroundColorProperty);
            set => SetValue(DynamicTonnedBackgroundColorProperty, value);
        }

        #endregion

        #region IsProductEvaluatorVisible Property

        public static readonly BindableProperty IsProductEvaluatorVisibleProperty = BindableProperty.Create(
            nameof(IsProductEvaluatorVisible),
            typeof(bool),
            typeof(BuyView),
            propertyChanged: IsProductEvaluatorVisiblePropertyChanged);

        /// <summary>
        /// Only a BuyView with a bool value is handled; true fades the dim layer in and false fades
        /// it out.
        /// </summary>
        private static void IsProductEvaluatorVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BuyView thisView) || !(newValue is bool newValueBool))
                return;

            if (newValueBool)
            {
                thisView._tonedBackgroundGrid.IsVisible = true;
                // Fades the layer from 0 to 0.5 opacity over 250 ms; it is made visible first so
                // the fade can be seen.
                thisView._tonedBackgroundGrid.ShiftOpacityTo(0, .5, 1, x => thisView._tonedBackgroundGrid.Opacity = x, 250, finished: () =>
                {
                    // Already last in RootGrid.Children and so already drawn above the dim layer;
                    // nothing to move.
                    if (thisView.RootGrid.Children.LastOrDefault() == thisView.ModernActivityIndicatorView)
                        return;

                    thisView._activityIndicator = thisView.ModernActivityIndicatorView;
                    // Removing and re-adding moves the indicator to the end of Children, which the
                    // grid draws on top, keeping it above the dimmed layer.
                    thisView.RootGrid.Children.Remove(thisView._activityIndicator);
                    thisView.RootGrid.Children.Add(thisView._activityIndicator);
                });

                return;
            }

            // Fades from 0.5 to 0 over 250 ms and hides the layer only when the fade is done.
            thisView._tonedBackgroundGrid.ShiftOpacityTo(.5, 0, 1, x => thisView._tonedBackgroundGrid.Opacity = x, 250, finished: () =>
            {
                thisView._tonedBackgroundGrid.IsVisible = false;
            });

            // Closing the panel also closes an open picker. The flag makes
            // IsReasonPickerVisiblePropertyChanged skip its slide-back, which would otherwise show
            // the panel again. SetValue calls that handler synchronously, so the flag can be
            // cleared straight after.
            if (thisView.IsReasonPickerVisible)
            {
                thisView._isReasonPickerVisiblePropertyChangedImplicitly = true;
                thisView.SetValue(IsReasonPickerVisibleProperty, false);
                thisView._isReasonPickerVisiblePropertyChangedImplicitly = false;
            }
        }

        public bool IsProductEvaluatorVisible
        {
            get => (bool)GetValue(IsProductEvaluatorVisibleProperty);
            set => SetValue(IsProductEvaluatorVisibleProperty, value);
        }

        #endregion

        #region IsReasonPickerVisible Property

        public static readonly BindableProperty IsReasonPickerVisibleProperty = BindableProperty.Create(
            nameof(IsReasonPickerVisible),
            typeof(bool),
            typeof(BuyView),
            propertyChanged: IsReasonPickerVisiblePropertyChanged);

        /// <summary>
        /// True only around the SetValue call in IsProductEvaluatorVisiblePropertyChanged.
        /// </summary>
        private bool _isReasonPickerVisiblePropertyChangedImplicitly;
        private static void IsReasonPickerVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BuyView thisView) || !(newValue is bool newValueBool))
                return;

            // Direction sign: 1 slides the panel toward positive TranslationY; it becomes -1 when
            // the panel is a FlyoutView whose SnapType is not Down.
            var reqY = 1;

            if (thisView._productEvaluator is FlyoutView productEvaluator)
            {
                reqY = productEvaluator.SnapType.Equals(Views.Enums.SnapType.Down) ? 1 : -1;
            }

            if (newValueBool)
            {
                // Measures the picker at the view width with unbounded height. Example: panel
                // height 600, picker height 250 and reqY 1 move the panel from its current offset
                // to 350, then hide it.
                var measure = thisView._reasonPicker.Measure(thisView.Width, double.PositiveInfinity);

                thisView._productEvaluator.ShiftTranslationTo(thisView._productEvaluator.TranslationY, reqY * (thisView._productEvaluator.Height - measure.Request.Height), x => thisView._productEvaluator.TranslationY = x, 250,
                    finished: (d, b) =>
                    {
                        thisView._productEvaluator.IsVisible = false;
                    });
            }
            else
            {
                if (thisView._isReasonPickerVisiblePropertyChangedImplicitly)
                    return;

                thisView._productEvaluator.IsVisible = true;

                // Example with reqY 1, picker height 250 and picker TranslationY 0: translationY
                // is 250, so a 600-high panel slides from 350 back to 2.
                var translationY = thisView._reasonPicker.Height - (reqY * thisView._reasonPicker.TranslationY);
                thisView._productEvaluator.ShiftTranslationTo(reqY * (thisView._productEvaluator.Height - translationY), reqY * 2, x => thisView._productEvaluator.TranslationY = x, 250);
            }
        }

        public bool IsReasonPickerVisible
        {
            get => (bool)GetValue(IsReasonPickerVisibleProperty);
            set => SetValue(IsReasonPickerVisibleProperty, value);
        }

        #endregion

        #region IsLowEvaluationReasonExpanderVisible Property

        public static readonly BindableProperty IsLowEvaluationReasonExpanderVisibleProperty = BindableProperty.Create(
            nameof(IsLowEvaluationReasonExpanderVisible),
            typeof(bool),
            typeof(BuyView), 
            propertyChanged: IsLowEvaluationReasonExpanderVisiblePropertyChanged);

        #pragma warning disable VSTHRD100
        private static async void IsLowEvaluationReasonExpanderVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BuyView thisView) || !(newValue is bool newValueBool))
                return;

            // Before the first layout pass _productEvaluator is null, GetChild returns null and
            // the change is ignored.
            var reasonStackLayout = thisView.GetChild<StackLayout>(thisView._productEvaluator, "ReasonStackLayout");

            if (reasonStackLayout == null)
                return;

            uint firstAnimationDuration = 300;
            uint secondAnimationDuration = 100;

            if (newValueBool)
            {
                // Waits for the initial hide so the measuring and the animation start after it.
                await thisView._initializationTask.Task;

                double sourceHeight = 0;
                double sourceOpacity = 0;
                double targetOpacity = 1;

                // -1 clears any height left by an earlier collapse, so Measure below reports the
                // natural height rather than 0.
                reasonStackLayout.HeightRequest = -1;

                var measure = reasonStackLayout.Measure(thisView.Width, double.PositiveInfinity);
                double targetHeight = measure.Request.Height;

                reasonStackLayout.IsVisible = true;

                // Showing expands the height over 300 ms, then fades the section in over 100 ms.
                reasonStackLayout.ShiftHeightTo(sourceHeight, targetHeight, x => reasonStackLayout.HeightRequest = x, firstAnimationDuration, finished: (d, b) =>
                {
                    reasonStackLayout.ShiftOpacityTo(sourceOpacity, targetOpacity, 1, x => reasonStackLayout.Opacity = x, secondAnimationDuration);
                });

                return;
            }

            double sourceHeightX = reasonStackLayout.Height;
            double targetHeightX = 0;
            double sourceOpacityX = 1;
            double targetOpacityX = 0;

            // Hiding runs in reverse order: fade out over 300 ms, then collapse from the current
            // Height to 0 over 100 ms, and only then set IsVisible to false.
            reasonStackLayout.ShiftOpacityTo(sourceOpacityX, targetOpacityX, 1, x => reasonStackLayout.Opacity = x, firstAnimationDuration, finished: () => 
                reasonStackLayout.ShiftHeightTo(sourceHeightX, targetHeightX, x => reasonStackLayout.HeightRequest = x, secondAnimationDuration, finished: (d, b) =>
                {
                    reasonStackLayout.IsVisible = false;
                }));
            #pragma warning restore VSTHRD100
        }

        public bool IsLowEvaluationReasonExpanderVisible
        {
            get => (bool)GetValue(IsLowEvaluationReasonExpanderVisibleProperty);
            set => SetValue(IsLowEvaluationReasonExpanderVisibleProperty, value);
        }
        #endregion

        #endregion

        /// <summary>
        /// Undoes what the constructor and the first layout pass attached, then disposes the child
        /// views that are DisposableView before calling the base class.
        /// </summary>
        public override void Dispose()
        {
            RemoveDynamicResource(DynamicTonnedBackgroundColorProperty);
            RemoveBinding(IsProductEvaluatorVisibleProperty);
            RemoveBinding(IsLowEvaluationReasonExpanderVisibleProperty);
            RemoveBinding(IsReasonPickerVisibleProperty);

            LayoutChanged -= BuyView_LayoutChanged;
            // The dimmed background is found on the first layout pass; a view disposed before it
            // has none to detach.
            if (_tonedBackgroundGrid != null)
            {
                _tonedBackgroundGrid.RemoveBinding(BackgroundColorProperty);

                _tonedBackgroundGrid.Effects.Clear();

                _tonedBackgroundGrid.OnPress -= TonedBackgroundVGrid_OnPress;
            }

            // A field that was never captured stays null and fails the pattern check, so it is
            // skipped.
            if (_productEvaluator is DisposableView productEvaluatorView)
                productEvaluatorView.Dispose();

            if (_reasonPicker is DisposableView reasonPickerView)
                reasonPickerView.Dispose();

            if (_activityIndicator is DisposableView activityIndicatorView)
                activityIndicatorView.Dispose();

            base.Dispose();
        }
    }
}
