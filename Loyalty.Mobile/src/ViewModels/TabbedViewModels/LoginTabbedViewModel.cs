/*
 * Hidden login tab that is available but never shown. Because ApplySettings is not overridden, the
 * base no-op keeps IsVisible false. Deselection resets the LoginViewModel before the base clears
 * it.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class LoginTabbedViewModel : TabbedViewModel<LoginViewModel>, IOptionalTabbedItem
    {
        public LoginTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) 
            : base(lifetimeScope, customerProvider)
        {
            IsVisible = false;
            IsAvailable = true;
        }

        public override void OnDeselected()
        {
            AssociatedViewModel.Reset();
            base.OnDeselected();
        }
    }
}
