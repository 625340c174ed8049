/*
 * Store list chapter whose title is read once from the localized resources in the constructor and
 * cannot change afterwards.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Models;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Stores
{
    public class StoreCollectionViewModel : BindableBaseViewModel, IChapter
    {
        /// <summary>
        /// Expression-bodied with no setter, so bindings always read true.
        /// </summary>
        public bool IsPullToRefreshEnabled => true;

        public string Title { get; }
        
        public StoreCollectionViewModel()
        {
            Title = AppResources.List;
        }

        public void OnSelected()
        {

        }
    }
}
