/*
 * Saves and reads one phone number string asynchronously.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IPhoneNumberService
    {
        Task SetAsync(string phoneNumber);

        Task<string> GetAsync();
    }
}
