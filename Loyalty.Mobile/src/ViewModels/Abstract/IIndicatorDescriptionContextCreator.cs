/*
 * Factory that produces an indicator description context from an indicator and a customer
 * provider.
 */
using Loyalty.Mobile.Providers;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IIndicatorDescriptionContextCreator
    {
        IIndicatorDescriptionContext Get(IndicatorViewModel indicator, ICustomerProvider customerProvider);
    }
}
