/*
 * Subclasses CollectionView with no added behavior and keeps the base defaults.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
    public class CustomCollectionView : CollectionView
    {
        public CustomCollectionView()
        {
        }
    }
}
