/*
 * Eight transaction codes in a DataContract enum; OTHER is 0, the default, and the rest follow in
 * order up to 7.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Enums
{
    [DataContract]
    public enum TransactionType
    {
        OTHER,
        INC,
        DEC,
        RTM,
        SALE_CHEQUE_INC,
        SALE_CHEQUE_DEC,
        RETURN_CHEQUE_INC,
        RETURN_CHEQUE_DEC,
    }
}
