/*
 * Gets a new token for an id or the current one, and requests permission.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IFcmTokenService
    {
        Task<string> GetNewToken(string id);

        Task<string> GetCurrentToken();

        void RequestPermission();
    }
}
