/*
 * Tab entry for feedback, visible when feedback is enabled and available only when the user is
 * authorized. Selection resolves a FeedbackViewModel through the base and awaits its initial
 * update. Deselection awaits an asynchronous reset, then lets the base clear the reference.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using System.Threading.Tasks;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class FeedbackTabbedViewModel : TabbedViewModel<FeedbackViewModel>, IOptionalTabbedItem
    {
        public FeedbackTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) : base(lifetimeScope, customerProvider)
        {
            Title = I18N.Feedback;
            WrapTitle = I18N.FeedbackWrapTitle;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "feedback.png");
        }

        public override async Task OnSelectedAsync()
        {
            await base.OnSelectedAsync();

            if (AssociatedViewModel is null)
            {
                return;
            }

            await AssociatedViewModel
                .InitiallyUpdateAsync()
                .ConfigureAwait(false);
        }

        public override async void OnDeselected()
        {
            // The caller does not wait for this async void method. base.OnDeselected clears
            // AssociatedViewModel only after ResetAsync finishes, so the reset still reaches the
            // view model.
            await AssociatedViewModel.ResetAsync();
            base.OnDeselected();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            IsVisible = settings.FeedbackEnabled;
            // With FeedbackEnabled true and IsAuthorized false, the tab is shown but unavailable.
            IsAvailable = settings.IsAuthorized;
        }
    }
}
