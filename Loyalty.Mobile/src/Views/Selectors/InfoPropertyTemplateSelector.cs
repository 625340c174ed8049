/*
 * Chooses the info-list row template. Web-navigatable properties get the link template, and any
 * other item, null included, gets the build-info template.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    public class InfoPropertyTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WebNavigatableDataTemplate { set; get; }
        public DataTemplate BuildInfoDataTemplate { set; get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {

            if (item is WebNavigatableProperty)
            {
                return WebNavigatableDataTemplate;
            }
            return BuildInfoDataTemplate;
        }
    }
}
