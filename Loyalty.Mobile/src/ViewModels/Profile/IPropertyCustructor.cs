/*
 * Converts a PropertyDTO of one PropertyTypes value into a PropertyViewModel, and back into an
 * UploadingPropertyDTO.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public interface IPropertyCustructor
    {
        PropertyTypes Type { get; }

        PropertyViewModel Construct(PropertyDTO dto);

        UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel);
    }
}
