/*
 * Returns an instance of whatever type T the caller requests.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IServiceResolver
    {
        T Resolve<T>();
    }
}
