/*
 * Lets an object refresh its own state from a source of type T.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface ISelfUpdatable<T>
    {
        void Update(T source);
    }
}
