/*
 * Store grouping kinds: Favorite 0, Nearest 1, List 2.
 */
namespace Loyalty.Mobile.Enums
{
    public enum StoreGroupType
    {
        Favorite,
        Nearest,
        List
    }
}
