/*
 * Filter modes Default, Monthly and Range, with Default as zero.
 */
namespace Loyalty.Mobile.Views.Enums
{
    public enum FilterType
    {
        Default,
        Monthly,
        Range
    }
}
