/*
 * Four states for manual store selection; Default, value 0, is the unset state.
 */
namespace Loyalty.Mobile.Enums
{
    public enum ManualStoreSelectMode
    {
        Default,
        Unavailable,
        Available,
        Loading
    }
}
