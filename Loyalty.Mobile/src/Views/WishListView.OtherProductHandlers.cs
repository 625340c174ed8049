/*
 * Handles gestures on wish-list items: a swipe in any direction but left passes the item's view
 * model and a confirmation callback to RemoveCommitedItemAction, and a tap opens the item's offer
 * details popup.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WishListView : DisposableView
    {
        /// <summary>
        /// Flipped on every tap; when true, the next tap resets the command parameter instead of
        /// navigating.
        /// </summary>
        private bool remove;

        public WishListView()
        {
            InitializeComponent();
        }

        private async void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            var isLeftSwipe = e.SwipeDirection == SwipeDirection.Left;
            // Left swipes do nothing here.
            if(isLeftSwipe is false)
            {
                await RemoveCommitedItemAction.InstanseAsync(null, ExecuteRightSwipeActionAsync, true, (((BindableObject)sender).BindingContext as WishListGoodViewModel)!);
            }           
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Taps alternate: the first navigates, the second sets CommandParameter to false, and
            // the third navigates again.
            if (remove is false)
            {
                remove = true;
                var goodViewModel = ((WishListGoodViewModel)((BindableObject)sender).BindingContext);
                await goodViewModel.NavigateOnProductClogOfferDetailsPopupPage();
            }
            else
            {
                ((TapGestureRecognizer)sender).CommandParameter = false;

                remove = false;
            }
        }

        /// <summary>
        /// Returns true only if the user confirms the popup and EnableGoodAsync succeeds; a
        /// declined popup returns false without calling it, and a failed call shows an error popup
        /// first.
        /// </summary>
        private async Task<bool> ExecuteRightSwipeActionAsync(WishListGoodViewModel? good)
        {
            var buttonResult = await RelatedControllers.Popup.DisplayCongratulatoryPopup(WishListGoodViewModel.MarkedGoodAs(true));
            if (buttonResult)
            {
                var readyToDelete = await good!.EnableGoodAsync();
                if (readyToDelete)
                {
                    return true;
                }
                else
                {
                    RelatedControllers.Popup.DisplayErrorPopup(new UnableSetMarkGoodAsError(WishListGoodViewModel.MarkedGoodAs(true)));
                }
            }

            return false;
        }
    }
}
