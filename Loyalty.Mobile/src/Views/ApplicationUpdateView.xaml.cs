/*
 * Sets the control template of MainContentView from a customer provider, which it reads from the
 * binding context's CustomerProvider property. If the provider gives no update template, it uses
 * the view's "DefaultTemplate" resource. The binding is attached in the constructor and removed on
 * Dispose.
 */
namespace Loyalty.Mobile.Views
{
    using Providers;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationUpdateView : DisposableView
    {
        public static readonly BindableProperty CustomerProviderProperty =
            BindableProperty.Create(
                nameof(CustomerProvider),
                typeof(ICustomerProvider),
                typeof(ApplicationUpdateView),
                defaultValue: default(ICustomerProvider),
                propertyChanged: CustomerProviderPropertyChangedHandler);

        public ApplicationUpdateView()
        {
            // OneTime reads the context's CustomerProvider once per binding-context assignment, so
            // later changes on the source are not tracked.
            SetBinding(CustomerProviderProperty, new Binding(nameof(CustomerProvider), BindingMode.OneTime));

            InitializeComponent();
        }

        public ICustomerProvider CustomerProvider
        {
            get => (ICustomerProvider) GetValue(CustomerProviderProperty);
            set => SetValue(CustomerProviderProperty, value);
        }

        public override void Dispose()
        {
            // Detaching the binding stops later context changes from pushing a provider into a
            // disposed view.
            RemoveBinding(CustomerProviderProperty);

            base.Dispose();
        }

        private static void CustomerProviderPropertyChangedHandler(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            // A null or non-provider value returns early, leaving the current template in place.
            if (!(bindable is ApplicationUpdateView view) || !(newValue is ICustomerProvider customerProvider))
            {
                return;
            }

            // A null AppUpdateTemplate falls back to the DefaultTemplate resource. The cast throws
            // if that key is missing.
            view.MainContentView.ControlTemplate = customerProvider.AppUpdateTemplate ??
                                                   (ControlTemplate) view.Resources["DefaultTemplate"];
        }
    }
}
