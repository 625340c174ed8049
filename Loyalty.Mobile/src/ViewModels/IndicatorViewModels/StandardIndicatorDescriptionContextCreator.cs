/*
 * Builds a two-row description context that combines the bonus row and the saved-money row. Each
 * row starts at "0" and is refreshed by its own action from the indicator captured in Get. Because
 * the context reports whether any row is visible, it hides only when both rows are hidden.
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
    public class StandardIndicatorDescriptionContextCreator : IIndicatorDescriptionContextCreator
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
                        item.IsVisible = indicator.Amount > 0;
                    })
                    {
                        // Unlike the bonus-only creator, this description always comes from the
                        // resource text, with no provider override.
                        Icon = ImageSource.FromFile(customerProvider.ImagePath + "bonuses.png"),
                        Description = AppResources.BonusAmount,
                        Unit = AppResources.BonusShort.ToLowerInvariant(),
                        Value = "0"
                    },
                    new IndicatorDescriptionItemViewModel(item =>
                    {
                        // Uses the same invariant formatting as the saved-amount row: 1234.567
                        // rounds to 1234.57 and shows as "1 234.57".
                        item.Value = Math.Round(indicator.SavedMoneyAmount, 2).ToString("# ##0.##", CultureInfo.InvariantCulture).Replace(",", ".");
                        item.Unit = indicator.CurrencySign;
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
