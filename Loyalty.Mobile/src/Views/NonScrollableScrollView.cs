using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A scroll view the user cannot scroll; it only lays its content out as a scroll view does.
    /// </summary>
    public class NonScrollableScrollView : ScrollView
    {
        public NonScrollableScrollView()
        {
            Orientation = ScrollOrientation.Neither;
        }
    }
}
