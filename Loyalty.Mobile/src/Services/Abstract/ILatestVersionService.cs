/*
 * Checks per country whether the running version is the latest, and can redirect to the market.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface ILatestVersionService
    {
        Task<bool> IsRunLatestVersionAsync(string country);

        Task<bool> RedirectToMarketAsync(string country);
    }
}
