/*
 * Stores and reads a token asynchronously; the applicable flag goes with the token or is set
 * separately.
 */
using Loyalty.Mobile.Services.Abstract;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface ITokenProvider
    {
        Task SetTokenAsync(string token, bool applicable);
        Task<string> GetTokenAsync();
        void SetApplicable(bool applicable);
    }
}
