/*
 * Two directions: ToTransparency is 0 and ToColority 1.
 */
namespace Loyalty.Mobile.Enums
{
    public enum TransparencyDirections
    {
        ToTransparency,
        ToColority
    }
}
