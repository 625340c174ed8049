/*
 * Movement directions: Default is 0, then Horizontal 1 and Vertical 2.
 */
namespace Loyalty.Mobile.Enums
{
    public enum MoveDirections
    {
        Default,
        Horizontal,
        Vertical
    }
}
