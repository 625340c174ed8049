/*
 * Runs one awaited apply step through ApplyAsync.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IDataIterationService
    {
        Task ApplyAsync();
    }
}
