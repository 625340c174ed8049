/*
 * Two removal modes: Selection is 0 and Swiping 1.
 */
namespace Loyalty.Mobile.Enums
{
    public enum RemovalMode
    {
        Selection,
        Swiping
    }
}
