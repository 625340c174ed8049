/*
 * Locality list entry that stands for "no locality chosen", with Id -1 and the localized
 * not-indicated name, as the area variant does.
 */
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels
{
    public class NotSpecifiedLocalityItemViewModel : LocalityItemViewModel
    {
        public NotSpecifiedLocalityItemViewModel() : base()
        {
            Id = -1;
            Name = AppResources.NotIndicated;
        }
    }
}
