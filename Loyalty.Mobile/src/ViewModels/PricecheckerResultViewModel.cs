/*
 * Holds one price-check result as display strings: product name, description, code, ordinary price
 * and gift price.
 */
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels
{
    public class PricecheckerResultViewModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Code { get; set; }

        public string OrdinaryPrice { get; set; }
        public string GiftPrice { get; set; }

        public string GoodTitle { get; }
        public string CodeTitle { get; }
        public string PriceTitle { get; }

        /// <summary>
        /// Caption texts are read from localized resources once, here, and cannot be changed
        /// afterwards.
        /// </summary>
        public PricecheckerResultViewModel()
        {
            GoodTitle = AppResources.GoodTitle;
            CodeTitle = AppResources.CodeTitle;
            PriceTitle = AppResources.PriceTitle;
        }
    }
}
