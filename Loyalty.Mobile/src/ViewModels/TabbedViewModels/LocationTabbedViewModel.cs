/*
 * Mandatory stores tab that keeps its StoresViewModel across deselection. OnDeselected only resets
 * the view model and never clears the reference, so later selections take a reuse path. The tab is
 * visible to authorized users or when a bundled static stores resource exists.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using System.Threading.Tasks;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class LocationTabbedViewModel : TabbedViewModel<StoresViewModel>, IMandatoryTabbedItem
    {
        /// <summary>
        /// Used only in ApplySettings, to check for the bundled resource.
        /// </summary>
        private IBuildInfoService _buildInfoService;

        public LocationTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider, IBuildInfoService buildInfoService)
            : base(lifetimeScope, customerProvider)
        {
            _buildInfoService = buildInfoService;
            Title = I18N.Stores;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "location.png");
        }

        public override async Task OnSelectedAsync()
        {
            // Reuse path: a view model kept from an earlier selection is returned to its default
            // chapter and updated again, bypassing the base resolve.
            if (AssociatedViewModel is not null)
            {
                AssociatedViewModel.DefaultCurrentChapter();
                await AssociatedViewModel
                    .InitiallyUpdateAsync()
                    .ConfigureAwait(false);
                return;
            }

            // First selection: the base resolves StoresViewModel from the scope and completes
            // InitializationTaskCompletion.
            await base.OnSelectedAsync();

            if (AssociatedViewModel is null)
            {
                return;
            }

            await AssociatedViewModel
                .InitiallyUpdateAsync()
                .ConfigureAwait(false);
        }

        public override void OnDeselected()
        {
            // base.OnDeselected is not called, so the view model stays assigned for the reuse
            // branch in OnSelectedAsync.
            AssociatedViewModel.Reset();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            // A logged-out user still gets the tab when staticstores.txt exists; either condition
            // alone is enough.
            IsVisible = IsAvailable = settings.IsAuthorized || _buildInfoService.IsResourceExist("staticstores.txt");
        }
    }
}
