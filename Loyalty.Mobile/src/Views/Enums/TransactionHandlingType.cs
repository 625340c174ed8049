/*
 * Transaction handling modes Default, Period and Group, starting from zero.
 */
namespace Loyalty.Mobile.Views.Enums
{
    public enum TransactionHandlingType
    {
        Default,
        Period,
        Group
    }
}
