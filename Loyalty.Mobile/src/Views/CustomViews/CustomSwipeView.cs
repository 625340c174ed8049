/*
 * Records whether a swipe has dragged the row far enough to fully uncover its left or right items.
 * Each SwipeChanging update recomputes both flags from the direction and offset, measured against
 * the summed width of the uncovered item views.
 */
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
	public class CustomSwipeView : SwipeView
    {
        public double SwipeTreshold { get; set; }
        public bool IsCompletelyLeftShifted { get; private set; }
        public bool IsCompletelyRightShifted { get; private set; }
        public CustomSwipeView()
        {
            SwipeChanging += CustomSwipeView_SwipeChanging;
        }
        private void CustomSwipeView_SwipeChanging(object sender, SwipeChangingEventArgs e)
        {
            var swipeView = sender as SwipeView;
            if (swipeView == null)
                return;

            // A right swipe uncovers LeftItems, and any other direction clears this flag.
            IsCompletelyRightShifted = e.SwipeDirection.Equals(SwipeDirection.Right) &&
                                       GetIsCompletelyShifted(swipeView.LeftItems, SwipeDirection.Right, e.Offset);

            // The two flags can never both be true.
            IsCompletelyLeftShifted = !IsCompletelyRightShifted && e.SwipeDirection.Equals(SwipeDirection.Left) && GetIsCompletelyShifted(swipeView.RightItems, SwipeDirection.Left, e.Offset);
        }

        private bool GetIsCompletelyShifted(SwipeItems swipeItems, SwipeDirection direction, double currentOffset)
        {
            double thresholdOffset = 0;
            foreach (var eachSwipeItem in swipeItems)
            {
                // Only SwipeItemView entries add width. For example, two 80-wide views give 160,
                // so a right offset of 170 counts as fully shifted.
                if (eachSwipeItem is SwipeItemView swipeItem)
                    thresholdOffset += swipeItem.Width;
            }

            if (direction.Equals(SwipeDirection.Right)) // Left items
            return currentOffset >= thresholdOffset;

            // Left swipes give a negative offset, so it is compared against the negated total
            // width.
            return currentOffset <= -thresholdOffset; // Right items
        }
    }
}
