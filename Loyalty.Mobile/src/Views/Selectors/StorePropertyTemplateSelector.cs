/*
 * Chooses the store property row template. Head properties get the command template, and all other
 * items, null included, get the plain property template.
 */
using Loyalty.Mobile.ViewModels.Stores;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    public class StorePropertyTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PropertyTemplate { get; set; }
        public DataTemplate CommandPropertyTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is StoreHeadPropertyViewModel)
                return CommandPropertyTemplate;
            return PropertyTemplate;
        }
    }
}
