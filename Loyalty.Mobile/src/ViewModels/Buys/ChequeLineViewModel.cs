/*
 * Plain data for one cheque line, plus a computed total before discount and a lowercased discount
 * caption for display.
 */
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Resources;
using System;

namespace Loyalty.Mobile.ViewModels.Buys
{
    public class ChequeLineViewModel
    {
        public ChequeLineViewModel()
        {
        }

        public virtual long Id { get; set; }
        public virtual long ChequeId { get; set; }
        public virtual string Name { get; set; }
        public virtual decimal Quantity { get; set; }
        public virtual ChequeDiscountViewModel Discounts { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual decimal Discount { get; set; }
        public virtual decimal Payment { get; set; }

        /// <summary>
        /// Recomputed on every read: Discount goes through the ExtensionsDecimal extension and is
        /// then added to Amount.
        /// </summary>
        public virtual decimal GrossAmount => Amount + Discount.ExtensionsDecimal();

        /// <summary>
        /// Lowercased once at construction with the current culture, so later culture changes do
        /// not alter it.
        /// </summary>
        public virtual string DiscountCaption { get; } = AppResources.Discount.ToLower();

        public virtual RatingViewModel Rating { get; set; }
    }
}
