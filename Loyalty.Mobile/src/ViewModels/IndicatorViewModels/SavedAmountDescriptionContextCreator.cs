/*
 * Builds the description context for the saved-money indicator: a single row with the saved-amount
 * icon, refreshed from the indicator's saved amount and currency sign.
 */
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using System;
using System.Collections.Generic;
using System.Globalization;

using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.IndicatorViewModels
{
    public class SavedAmountDescriptionContextCreator : IIndicatorDescriptionContextCreator
    {
        public IIndicatorDescriptionContext Get(IndicatorViewModel indicator, ICustomerProvider customerProvider)
        {
            return new StandardIndicatorDescriptionContext
            {
                Items = new List<IndicatorDescriptionItemViewModel>()
                {
                    new IndicatorDescriptionItemViewModel(item =>
                    {
                        // Rounded to two decimals and formatted with invariant culture, where the
                        // space in the format is a literal, so 1234.5 becomes "1 234.5". Replace
                        // then turns any comma into a dot.
                        item.Value = Math.Round(indicator.SavedMoneyAmount, 2).ToString("# ##0.##", CultureInfo.InvariantCulture).Replace(",", ".");
                        item.Unit = indicator.CurrencySign;
                        // The row shows only for a positive saved amount; zero or a negative
                        // amount hides it.
                        item.IsVisible = indicator.SavedMoneyAmount > 0;
                    })
                    {
                        Icon = ImageSource.FromFile(customerProvider.ImagePath + "saved_amount.png"),
                        Description = AppResources.Saved,
                        Value = "0"
                    }
                }                
            };
        }
    }
}
