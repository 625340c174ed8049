/*
 * Identifies which end of a range is meant: Lower or Upper.
 */
namespace Loyalty.Mobile.Views.Enums
{
    public enum RangeBound
    { 
        Lower, 
        Upper 
    }
}
