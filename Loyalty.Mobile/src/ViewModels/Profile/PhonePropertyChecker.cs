/*
 * Phone-type checker reusing string checking, with PropertyType set to phone in its constructor.
 */
using Loyalty.Mobile.Enums;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class PhonePropertyChecker : StringPropertyChecker
    {
        public PhonePropertyChecker()
        {
            PropertyType = PropertyTypes.Phone;
        }
    }
}
