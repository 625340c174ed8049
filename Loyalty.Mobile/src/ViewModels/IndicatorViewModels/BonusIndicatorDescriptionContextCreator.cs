/*
 * Builds the description context for the bonus indicator: a single row with the bonus icon and
 * short unit. The row starts at "0" and is filled from the indicator only when the context's
 * Update runs its action. The lambda reads the indicator captured here, not the one later passed
 * to Update.
 */
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.IndicatorViewModels
{
    public class BonusIndicatorDescriptionContextCreator : IIndicatorDescriptionContextCreator
    {
        public IIndicatorDescriptionContext Get(IndicatorViewModel indicator, ICustomerProvider customerProvider)
        {
            return new StandardIndicatorDescriptionContext
            {
                Items = new List<IndicatorDescriptionItemViewModel>()
                {
                    new IndicatorDescriptionItemViewModel(item =>
                    {
                        item.Value = indicator.AccurateAmount;
                        // Visibility follows the numeric Amount, while the shown text comes from
                        // AccurateAmount.
                        item.IsVisible = indicator.Amount > 0;
                    })
                    {
                        // A non-empty BonusIndicatorDescription from the provider overrides the
                        // default resource text.
                        Icon = ImageSource.FromFile(customerProvider.ImagePath + "bonuses.png"),
                        Description = string.IsNullOrEmpty(customerProvider.BonusIndicatorDescription) ? AppResources.BonusAmount : customerProvider.BonusIndicatorDescription,
                        Unit = AppResources.BonusShort.ToLowerInvariant(),
                        Value = "0"
                    }
                }
            };
        }
    }
}
