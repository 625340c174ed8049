/*
 * One asynchronous step that callers await through IterateAsync.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Infrastructure.DataIteration
{
    public interface IIteration
    {
        Task IterateAsync();
    }
}
