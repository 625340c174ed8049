/*
 * Two cheque kinds: Sale is 0, the default, and Return is 1.
 */
namespace Loyalty.Mobile.Enums
{
    public enum ChequeTypes
    {
        Sale,
        Return,
    }
}
