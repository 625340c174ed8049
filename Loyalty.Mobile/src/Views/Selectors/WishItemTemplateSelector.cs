/*
 * Chooses a wish-list row template. The gotten-section header and uncommitted items always keep
 * their fixed templates. On iOS every other item uses one combined template, while on other
 * platforms goods choose the gotten or wish template by IsGotten.
 */
using System;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.WishList;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    public class WishItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WishAndGottenItemTemplate { set; get; }
        public DataTemplate WishItemTemplate { set; get; }
        public DataTemplate GottenHeaderTemplate { set; get; }
        public DataTemplate GottenItemTemplate { set; get; }
        public DataTemplate UncommitedItemTemplate { set; get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {

            if (item is GottenHeaderViewModel)
            {
                return GottenHeaderTemplate;
            }
            if (item is UncommitedWishItemViewModel) return UncommitedItemTemplate;
            // The platform check comes after the header and uncommitted checks, so those two keep
            // their own templates on iOS too.
            if (Device.RuntimePlatform.Equals(Device.iOS)) return WishAndGottenItemTemplate;
            // Items that are not WishListGoodViewModel, null included, fall back to the wish
            // template.
            if (!(item is WishListGoodViewModel model)) return WishItemTemplate;
            return model.IsGotten ? GottenItemTemplate : WishItemTemplate;
        }
    }
}
