/*
 * Declares a PositionItemViewModel subtype that adds no members.
 */
using Loyalty.Mobile.ViewModels.Extensions;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class AreaItemViewModel : PositionItemViewModel
    {
        public AreaItemViewModel()
        {
        }
    }
}
