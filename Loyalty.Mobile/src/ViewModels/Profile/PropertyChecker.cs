/*
 * Defines how incoming property DTOs are checked: each checker reports the PropertyTypes value it
 * handles and judges a DTO with Check. The abstract base lets subclasses set that type.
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

    public abstract class PropertyCheckBase : IPropertyChecker
    {
        public PropertyTypes PropertyType { get; protected set; }

        protected PropertyCheckBase()
        {
        }


        public abstract bool Check(PropertyDTO propertyDTO);
    }
}
