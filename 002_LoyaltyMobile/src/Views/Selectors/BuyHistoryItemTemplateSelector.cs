using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    /// <summary>
    /// Picks the loading row for the empty placeholder at the end of a history that is still
    /// loading (a null item), the normal row for every other item.
    /// </summary>
    public class BuyHistoryItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LoadItemTemplate { get; set; }

        public DataTemplate NormalItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            => item == null ? LoadItemTemplate : NormalItemTemplate;
    }
}
