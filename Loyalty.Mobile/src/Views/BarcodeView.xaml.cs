/*
 * Shows a barcode page whose control template comes from a customer provider, and keeps a rotation
 * hint in step with the view's size. The constructor stores the host page and binds the provider,
 * the hint request and the back command to BarcodeViewModel properties on the binding context.
 * Setting the provider swaps the template. Setting the host page picks barcode padding and
 * refreshes the hint, and so do a change to the hint request and each size allocation. Dispose
 * removes the bindings, content and template before the base cleanup.
 */
using System;
using System.Windows.Input;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodeView : DisposableView
    {
        public static readonly BindableProperty CustomerProviderProperty = BindableProperty.Create("CustomerProvider",
            typeof(ICustomerProvider),
            typeof(BarcodeView),
            null,
            BindingMode.OneWay,
            null,
            CustomerProviderPropertyChangedHandler);

        /// <summary>
        /// Uses the DefaultTemplate resource when the new value is null, is not a provider, or is a
        /// provider without PageWithCodeTemplate, so the content view still gets a template in
        /// those cases.
        /// </summary>
        private static void CustomerProviderPropertyChangedHandler(BindableObject bindable, object oldValue,
            object newValue)
        {
            var view = bindable as BarcodeView;
            if (view == null)
                return;
            if (newValue is ICustomerProvider provider && provider.PageWithCodeTemplate != null)
                view.ContentView.ControlTemplate = provider.PageWithCodeTemplate;
            else
                view.ContentView.ControlTemplate = (ControlTemplate) view.Resources["DefaultTemplate"];
        }

        public ICustomerProvider CustomerProvider
        {
            get => (ICustomerProvider) GetValue(CustomerProviderProperty);
            set => SetValue(CustomerProviderProperty, value);
        }

        public static readonly BindableProperty MainPageProperty = BindableProperty.Create("MainPage",
            typeof(Page),
            typeof(BarcodeView),
            null,
            BindingMode.OneWay,
            null,
            MainPagePropertyChanged);

        public static readonly BindableProperty BarcodeThicknessProperty = BindableProperty.Create(
            nameof(BarcodeThickness),
            typeof(Thickness),
            typeof(BarcodeView),
            new Thickness(0, 0, 0, 0));

        /// <summary>
        /// Acts only when the new value is a MainPage; any other Page, or null, leaves the padding
        /// as it was. Width not greater than Height counts as portrait, so a square view is
        /// portrait too. Portrait pads 10 on every side. Landscape pads only left and right, by
        /// SafeAreaTopMargin plus 5: a margin of 20 gives Thickness(25, 0, 25, 0). The padding is
        /// computed here and not on resize.
        /// </summary>
        private static void MainPagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as BarcodeView;
            var mainView = newValue as MainPage;

            if (view == null || mainView == null)
                return;

            var isPortrait = view.Width <= view.Height;

            var thickness = isPortrait
                ? new Thickness(10, 10, 10, 10)
                : new Thickness(mainView.SafeAreaTopMargin + 5, 0, mainView.SafeAreaTopMargin + 5, 0);
            view.SetValue(BarcodeThicknessProperty, thickness);

            view.ChangeRotationDescriptionVisible(isPortrait);
        }

        public Thickness BarcodeThickness
        {
            get => (Thickness) GetValue(BarcodeThicknessProperty);
            set => SetValue(BarcodeThicknessProperty, value);
        }

        public Page MainPage
        {
            get => (Page) GetValue(MainPageProperty);
            set => SetValue(MainPageProperty, value);
        }

        public static readonly BindableProperty IsRotationDescriptionShouldBeVisibleProperty = BindableProperty.Create(
            nameof(IsRotationDescriptionShouldBeVisible),
            typeof(bool),
            typeof(BarcodeView),
            null,
            BindingMode.OneWay,
            null,
            IsRotationDescriptionShouldBeVisiblePropertyChanged);

        /// <summary>
        /// Ignores values that are not bool, then recomputes the shown flag from the current size.
        /// A view model change therefore shows or hides the hint without waiting for a resize; the
        /// property already holds the new value when the helper reads it.
        /// </summary>
        public static void IsRotationDescriptionShouldBeVisiblePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var view = bindable as BarcodeView;
            if (view == null || !(newValue is bool))
                return;

            view.ChangeRotationDescriptionVisible(view.Width <= view.Height);
        }

        public bool IsRotationDescriptionShouldBeVisible
        {
            get => (bool) GetValue(IsRotationDescriptionShouldBeVisibleProperty);
            set => SetValue(IsRotationDescriptionShouldBeVisibleProperty, value);
        }

        /// <summary>
        /// Output flag written only by ChangeRotationDescriptionVisible. It is kept apart from the
        /// requested flag, which stays unchanged while this one follows the orientation.
        /// </summary>
        public static readonly BindableProperty IsRotationDescriptionCurrentlyVisibleProperty =
            BindableProperty.Create(nameof(IsRotationDescriptionCurrentlyVisible),
                typeof(bool),
                typeof(BarcodeView),
                null,
                BindingMode.OneWay);

        public bool IsRotationDescriptionCurrentlyVisible
        {
            get => (bool) GetValue(IsRotationDescriptionCurrentlyVisibleProperty);
            set => SetValue(IsRotationDescriptionCurrentlyVisibleProperty, value);
        }

        public static readonly BindableProperty GoBackCommandProperty = BindableProperty.Create(nameof(GoBackCommand),
            typeof(ICommand),
            typeof(BarcodeView));

        public ICommand GoBackCommand
        {
            get => (ICommand) GetValue(GoBackCommandProperty);
            set => SetValue(GoBackCommandProperty, value);
        }

        public BarcodeView(Page mainPage)
        {
            InitializeComponent();

            // Set before the bindings supply their values. The padding and hint computed here are
            // refreshed later by the other handlers and by OnSizeAllocated.
            SetValue(MainPageProperty, mainPage);

            // Paths resolve against the BindingContext, which is expected to be a
            // BarcodeViewModel. The provider and the command are read once, while the hint request
            // keeps following the view model.
            SetBinding(CustomerProviderProperty, new Binding(nameof(BarcodeViewModel.CustomerProvider), BindingMode.OneTime));

            SetBinding(IsRotationDescriptionShouldBeVisibleProperty,
                new Binding(nameof(BarcodeViewModel.IsRotationDescriptionVisible), BindingMode.OneWay));
            SetBinding(GoBackCommandProperty, new Binding(nameof(BarcodeViewModel.GoBackCommand), BindingMode.OneTime));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Runs on every layout size change: 400 by 800 is portrait, while 800 by 400 hides the
            // hint.
            var isPortrait = width <= height;

            ChangeRotationDescriptionVisible(isPortrait);
        }

        private void ChangeRotationDescriptionVisible(bool isPortrait)
        {
            // The hint shows only when it is requested and the view is in portrait. For example, a
            // request with width 800 and height 400 gives false.
            var isVisible = IsRotationDescriptionShouldBeVisible && isPortrait;
            IsRotationDescriptionCurrentlyVisible = isVisible;
        }

        public override void Dispose()
        {
            // The bindings are removed first, so view model updates no longer reach this view
            // while it is torn down.
            RemoveBinding(MainPageProperty);
            RemoveBinding(CustomerProviderProperty);
            RemoveBinding(IsRotationDescriptionShouldBeVisibleProperty);
            RemoveBinding(IsRotationDescriptionCurrentlyVisibleProperty);
            RemoveBinding(BarcodeThicknessProperty);
            RemoveBinding(GoBackCommandProperty);

            (ContentView.Content as IDisposable)?.Dispose();
            // The content is disposed before its BindingContext is cleared and before it is
            // detached. The template is dropped next, and the base cleanup runs last.
            if (ContentView.Content != null)
                ContentView.Content.BindingContext = null;
            ContentView.Content = null;
            ContentView.ControlTemplate = null;

            base.Dispose();
        }
    }
}
