/*
 * Shows the info property list as an agreements page with a visible title, leaves out the
 * application-version entry, and sets HasAuthorized to false.
 */
using Loyalty.Mobile.Converters;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Builders;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Settings.Abstractions;
using System.Linq;

namespace Loyalty.Mobile.ViewModels
{
    public class AgreementViewModel : InfoViewModel
    {
        public AgreementViewModel AssociatedViewModel { get; }

        public AgreementViewModel(ICustomerProvider customerProvider,InfoPropertiesBuilder builder) :base(customerProvider, builder)
        {
            IsTitleVisible = true;
            Title = AppResources.Agreements;
            // Where is deferred, so the filter runs over the sequence the base constructor built
            // each time Properties is enumerated.
            Properties = Properties.Where(x => !(x is ApplicationVersionViewModel));
            HasAuthorized = false;

            // Exposes the instance to itself, for bindings that read AssociatedViewModel.
            AssociatedViewModel = this;
        }



    }
}
