/*
 * Code-behind for a compiled XAML store page; tapping its back arrow returns one page through the
 * shared navigator.
 */
using Loyalty.Mobile.Views.Infrastructure;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreView : DisposableView
    {
        public StoreView()
        {
            InitializeComponent();
        }
        private void BackArrow_Tapped(object sender, EventArgs e)
        {
            // The count of 1 steps back a single page; the returned task is not awaited.
            ViewNavigation.Instance.BackwardAsync(1);
        }
    }
}
