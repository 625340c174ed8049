/*
 * Info tab that is always present: the constructor makes it visible and available, and neither
 * ApplySettings nor the selection hooks are overridden. The base therefore resolves InfoViewModel
 * on selection with no initial update and clears it on deselection.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class InfoTabbedViewModel : TabbedViewModel<InfoViewModel>, IOptionalTabbedItem
    {
        public InfoTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) 
            : base(lifetimeScope, customerProvider)
        {
            Title = I18N.Info;
            WrapTitle = I18N.InfoWrapTitle;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "info.png");
            IsAvailable = IsVisible = true;
        }
    }
}
