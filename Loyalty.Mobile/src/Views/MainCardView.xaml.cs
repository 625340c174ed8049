/*
 * Shows a card whose control template comes from a bound customer provider and whose layout
 * follows the device orientation. The constructor binds CustomerProvider and
 * IsRotationDescriptionShouldBeVisible to properties under AssociatedViewModel on the binding
 * context, and their change handlers swap the template or refresh the rotation-description flag.
 * Each size allocation treats width <= height as portrait and sets the header row height, the
 * barcode-lifetime margin and, when MainPage is a MainPage, the barcode side padding. Dispose
 * removes the bindings, disposes the hosted content and named child views, then calls the base.
 */
using System;
using System.Windows.Input;
using Loyalty.Mobile.Providers;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainCardView : DisposableView
    {
        /// <summary>
        /// Portrait margin for the barcode lifetime area: 15 above and 30 below. It also serves as
        /// the bindable property's default.
        /// </summary>
        private static Thickness _portraitBarcodeLifetimeThickness = new Thickness(0, 15, 0, 30);
        /// <summary>
        /// Landscape keeps the 15 top gap but drops the bottom gap, so the area takes less vertical
        /// space.
        /// </summary>
        private static Thickness _landscapeBarcodeLifetimeThickness = new Thickness(0, 15, 0, 0);
        public static readonly BindableProperty CustomerProviderProperty = BindableProperty.Create(nameof(CustomerProvider), typeof(ICustomerProvider), typeof(MainCardView), propertyChanged: CustomerProviderPropertyChangedHandler);

        private static void CustomerProviderPropertyChangedHandler(BindableObject bindable, object oldValue, object newValue)
        {
            // A null provider matches neither pattern, so clearing the property leaves the current
            // template in place.
            if (bindable is MainCardView view && newValue is ICustomerProvider customerProvider)
            {
                // A provider without its own PageWithCodeTemplate falls back to the
                // BasicControlTemplate resource declared for this view.
                view.ContentView.ControlTemplate =
                    customerProvider.PageWithCodeTemplate ?? (ControlTemplate)view.Resources["BasicControlTemplate"];
            }
        }

        public ICustomerProvider CustomerProvider
        {
            get => (ICustomerProvider)GetValue(CustomerProviderProperty);
            set => SetValue(CustomerProviderProperty, value);
        }

        public static readonly BindableProperty IsRotationDescriptionShouldBeVisibleProperty = BindableProperty.Create(nameof(IsRotationDescriptionShouldBeVisible), typeof(bool), typeof(MainCardView), propertyChanged: IsRotationDescriptionShouldBeVisiblePropertyChanged);

        /// <summary>
        /// The new bool is only type-checked; visibility is recomputed from the current size.
        /// Before the first layout, Width and Height keep their Xamarin.Forms default of -1, so -1
        /// &lt;= -1 counts as portrait.
        /// </summary>
        public static void IsRotationDescriptionShouldBeVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is MainCardView view && newValue is bool isRotationDescriptionShouldBeVisible)
            {
                view.ChangeRotationDescriptionVisible(view.Width <= view.Height);
            }
        }

        public bool IsRotationDescriptionShouldBeVisible
        {
            get => (bool)GetValue(IsRotationDescriptionShouldBeVisibleProperty);
            set => SetValue(IsRotationDescriptionShouldBeVisibleProperty, value);
        }

        /// <summary>
        /// No change handler; ChangeRotationDescriptionVisible sets this both from the size handler
        /// and from the ShouldBeVisible handler.
        /// </summary>
        public static readonly BindableProperty IsRotationDescriptionCurrentlyVisibleProperty = BindableProperty.Create(nameof(IsRotationDescriptionCurrentlyVisible), typeof(bool), typeof(MainCardView));

        public bool IsRotationDescriptionCurrentlyVisible
        {
            get => (bool)GetValue(IsRotationDescriptionCurrentlyVisibleProperty);
            set => SetValue(IsRotationDescriptionCurrentlyVisibleProperty, value);
        }

        public static readonly BindableProperty BarcodeLifetimeThicknessProperty = BindableProperty.Create(nameof(BarcodeLifetimeThickness), typeof(Thickness), typeof(MainCardView), defaultValue: _portraitBarcodeLifetimeThickness);

        public Thickness BarcodeLifetimeThickness
        {
            get => (Thickness)GetValue(BarcodeLifetimeThicknessProperty);
            set => SetValue(BarcodeLifetimeThicknessProperty, value);
        }

        /// <summary>
        /// Zero until the first size allocation with a MainPage, which then sets horizontal padding
        /// only.
        /// </summary>
        public static readonly BindableProperty BarcodeThicknessProperty = BindableProperty.Create(nameof(BarcodeThickness), typeof(Thickness), typeof(MainCardView), new Thickness(0, 0, 0, 0));

        public Thickness BarcodeThickness
        {
            get => (Thickness)GetValue(BarcodeThicknessProperty);
            set => SetValue(BarcodeThicknessProperty, value);
        }

        public static readonly BindableProperty MainPageProperty = BindableProperty.Create(nameof(MainPage), typeof(Page), typeof(MainCardView));

        public Page MainPage
        {
            get => (Page)GetValue(MainPageProperty);
            set => SetValue(MainPageProperty, value);
        }

        public static readonly BindableProperty ShowMainViewCommandProperty = BindableProperty.Create(nameof(ShowMainViewCommand), typeof(ICommand), typeof(MainCardView));

        public ICommand ShowMainViewCommand
        {
            get => (ICommand)GetValue(ShowMainViewCommandProperty);
            set => SetValue(ShowMainViewCommandProperty, value);
        }

        public static readonly BindableProperty ShowMainViewCommandCanExecuteProperty = BindableProperty.Create(nameof(ShowMainViewCommandCanExecute), typeof(bool), typeof(MainCardView));

        public bool ShowMainViewCommandCanExecute
        {
            get => (bool)GetValue(ShowMainViewCommandCanExecuteProperty);
            set => SetValue(ShowMainViewCommandCanExecuteProperty, value);
        }

        /// <summary>
        /// Header row heights in device units, applied to MainGrid row 0 on each size allocation.
        /// </summary>
        private int _headerPortraitHeight = 100;
        private int _headerLandscapeHeight = 50;

        /// <summary>
        /// Portrait uses the standard spacing for the barcode's side padding; landscape adds the
        /// additional spacing to the safe-area-aware top spacing.
        /// </summary>
        private int _standardSpacing = 10;
        private int _additionalpacing = 5;

        public MainCardView()
        {
            InitializeComponent();
            // The path is resolved against the inherited BindingContext, so these properties stay
            // empty until a context exposing AssociatedViewModel is assigned.
            SetBinding(CustomerProviderProperty, new Binding
            {
                Path = "AssociatedViewModel." + nameof(CustomerProvider)
            });
            SetBinding(IsRotationDescriptionShouldBeVisibleProperty, new Binding
            {
                Path = "AssociatedViewModel.IsRotationDescriptionVisible"
            });
        }

        /// <summary>
        /// Sets MainPage directly rather than through a binding; the size handler only uses it when
        /// it is a MainPage.
        /// </summary>
        public MainCardView(Page mainPage) : this()
        {
            SetValue(MainPageProperty, mainPage);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A square allocation counts as portrait.
            bool isPortrait = width <= height;

            ChangeRotationDescriptionVisible(isPortrait);

            MainGrid.RowDefinitions[0].SetValue(RowDefinition.HeightProperty, new GridLength(isPortrait ? _headerPortraitHeight : _headerLandscapeHeight));

            SetValue(BarcodeLifetimeThicknessProperty, isPortrait ? _portraitBarcodeLifetimeThickness : _landscapeBarcodeLifetimeThickness);

            if (MainPage is MainPage mainPage)
            {
                // Example: a safe-area top margin of 44 gives 44, and landscape padding becomes 44
                // + 5 = 49 on left and right; a margin of 0 gives 10, then 15.
                double topSpacing = Math.Max(_standardSpacing, mainPage.SafeAreaTopMargin);

                // Thickness(h, v) sets equal left/right and equal top/bottom, so portrait is 10 on
                // each side with no vertical padding.
                SetValue(BarcodeThicknessProperty, isPortrait ? new Thickness(_standardSpacing, 0) : new Thickness(topSpacing + _additionalpacing, 0));
            }
        }

        private void ChangeRotationDescriptionVisible(bool isPortrait)
        {
            IsRotationDescriptionCurrentlyVisible = isPortrait;
        }

        public override void Dispose()
        {
            RemoveBinding(MainPageProperty);
            RemoveBinding(CustomerProviderProperty);
            RemoveBinding(IsRotationDescriptionShouldBeVisibleProperty);
            RemoveBinding(IsRotationDescriptionCurrentlyVisibleProperty);
            RemoveBinding(BarcodeLifetimeThicknessProperty);
            RemoveBinding(BarcodeThicknessProperty);

            // Content is disposed while still attached, before its binding context is cleared and
            // it is detached.
            if (ContentView.Content is IDisposable disposableContent)
            {
                disposableContent.Dispose();
            }
            if (ContentView.Content != null)
            {
                ContentView.Content.BindingContext = null;
            }
            ContentView.Content = null;
            // Clearing the template releases the provider's template along with any views it
            // built.
            ContentView.ControlTemplate = null;
            this.ModernEmptySplashView.Triggers.Clear();
            this.ModernEmptySplashView.Dispose();
            this.ModernActivityIndicatorView.Triggers.Clear();
            this.ModernActivityIndicatorView.Dispose();
            // Only triggers are cleared here; PullToRefreshLayout is not disposed.
            this.PullToRefreshLayout.Triggers.Clear();

            // Base disposal runs last, after this view's own cleanup.
            base.Dispose();
        }
    }
}
