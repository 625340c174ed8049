/*
 * Area list entry that stands for "no area chosen", with Id -1 and the localized not-indicated
 * name.
 */
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels
{
    public class NotSpecifiedAreaItemViewModel : AreaItemViewModel
    {
        public NotSpecifiedAreaItemViewModel() : base()
        {
            Id = -1;
            Name = AppResources.NotIndicated;
        }
    }
}
