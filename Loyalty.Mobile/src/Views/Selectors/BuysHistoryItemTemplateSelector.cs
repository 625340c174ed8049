/*
 * Chooses the purchase-history row template by item type. Reports and cheques each get their own
 * template, and every other item, null included, falls back to the bonus template.
 */
using Loyalty.Mobile.ViewModels.Buys;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    public class BuysHistoryItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PurchaseTemplate { get; set; }

        public DataTemplate BonusTemplate { get; set; }

        public DataTemplate ReportTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ReportViewModel) return ReportTemplate;
            if (item is ChequeViewModel) return PurchaseTemplate;
            return BonusTemplate;
        }
    }
}
