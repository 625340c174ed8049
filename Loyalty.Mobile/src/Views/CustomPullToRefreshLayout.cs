/*
 * Subclasses the library's pull-to-refresh layout without adding or changing any behaviour.
 */
using Refractored.XamForms.PullToRefresh;

namespace Loyalty.Mobile.Views
{
    public class CustomPullToRefreshLayout : PullToRefreshLayout
    {
        public CustomPullToRefreshLayout()
        {
        }
    }
}
