/*
 * Verifies with a site key and domain URL, returning the result as a string asynchronously.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Interface.IReCaptchaService
{
    public interface IReCaptchaService
    {
        Task<string> Verify(string siteKey, string domainUrl);
    }
}
