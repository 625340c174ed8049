/*
 * Checks string-typed property DTOs. A non-string or null Value fails. With a Pattern, the value
 * after GetCorrectedValue, which subclasses may override, must match it. Without one, the value
 * needs at least one non-whitespace character: "  " fails and "Ann" passes.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Services.DTOs;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class StringPropertyChecker : PropertyCheckBase
    {
        public StringPropertyChecker()
        {
            PropertyType = PropertyTypes.String;
        }

        public override bool Check(PropertyDTO propertyDTO)
        {
            if(!(propertyDTO.Value is string incomingValue))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(propertyDTO.Pattern))
            {
                return GetCorrectedValue(incomingValue, propertyDTO.Pattern).IsMatchedRegex(propertyDTO.Pattern);
            }

            return !string.IsNullOrEmpty(incomingValue?.Trim());
        }

        protected virtual string GetCorrectedValue(string incomingValue, string pattern)
        {
            return incomingValue;
        }
    }
}
