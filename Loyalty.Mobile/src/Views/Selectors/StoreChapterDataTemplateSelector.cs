/*
 * Chooses the store section template. Location sections get the location template, and every other
 * item, null included, gets the collection template.
 */
using Loyalty.Mobile.ViewModels.Stores;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    public class StoreChapterDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CollectionTemplate { get; set; }
        public DataTemplate LocationTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is StoreLocationViewModel)
            {
                return LocationTemplate;
            }
            return CollectionTemplate;
        }
    }
}
