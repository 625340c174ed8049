/*
 * Plain data holder for favorite-category settings: a category count limit, a change date and
 * delay, the current date, the categories and a web view source.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class FavoriteCategoryInfoViewModel
    {
        public int MaxCategoriesCount { get; set; }
        public DateTime? ChangedDate { get; set; }
        public int ChangeDelay { get; set; }
        public DateTime CurrentDate { get; set; }
        public IEnumerable<FavoriteCategoryViewModel> Categories { get; set; }
        public WebViewSource Source { get; set; }
    }
}
