using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// Server address used by the registration form.
    /// </summary>
    public interface IRegistrationCredentialsProvider : ICredentialsProvider
    {
    }
}
