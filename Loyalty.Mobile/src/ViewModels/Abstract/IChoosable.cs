/*
 * Generic picker contract: a display name and a setter for a T value.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IChoosable<T>
    {
        void SetValue(T value);

        string Name { get; }
    }
}
