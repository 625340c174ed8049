/*
 * Snap directions Default, Up and Down, with Default as zero.
 */
namespace Loyalty.Mobile.Views.Enums
{
    public enum SnapType
    {
        Default,
        Up,
        Down
    }
}
