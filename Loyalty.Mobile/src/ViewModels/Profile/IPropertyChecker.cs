/*
 * Checks a PropertyDTO and reports the PropertyTypes value it applies to.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public interface IPropertyChecker
    {
        PropertyTypes PropertyType { get; }

        bool Check(PropertyDTO propertyDTO);
    }
}
