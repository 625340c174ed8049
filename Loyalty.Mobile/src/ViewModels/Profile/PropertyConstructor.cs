/*
 * Base for converters between server property DTOs and property view models. Subclasses set Type
 * and build rows in Construct, and ConstructBack by default returns an empty UploadingPropertyDTO.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public abstract class PropertyConstructor : IPropertyCustructor
    {
        protected IPropertyChecker _propertyChecker;

        public PropertyTypes Type { get; protected set; }

        public abstract PropertyViewModel Construct(PropertyDTO dto);
        public virtual UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel)
        {
            return new UploadingPropertyDTO();
        }
    }
}
