/*
 * Tab entry for card activity registration. It starts hidden but available, and when deselected it
 * resets its view model before base deselection runs.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.CardActivities;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class CardActivityTabbedViewModel : TabbedViewModel<CardActivityRegistrationViewModel>, IOptionalTabbedItem, ITabbedItem, IPermanent
    {
        public CardActivityTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) 
            : base(lifetimeScope, customerProvider)
        {
            IsVisible = false;
            IsAvailable = true;
        }

        public override void OnDeselected()
        {
            // Expects AssociatedViewModel to be set whenever this tab is deselected.
            AssociatedViewModel.Reset();
            base.OnDeselected();
        }
    }
}
