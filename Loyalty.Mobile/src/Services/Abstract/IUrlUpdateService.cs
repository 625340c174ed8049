/*
 * Two asynchronous boolean checks: one on the URL, one on whether it changed.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IUrlUpdateService
    {
        Task<bool> CheckUrlAsync();
        Task<bool> GetIsChangedAsync();
    }
}
