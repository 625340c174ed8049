/*
 * Registration text property whose validation always passes, so it may stay empty.
 */
namespace Loyalty.Mobile.ViewModels.Profile
{
    public class NonRequiredStringRegistrationPropertyViewModel : StringPropertyViewModel
    {
        protected override bool CheckValidation()
        {
            return true;
        }
    }
}
