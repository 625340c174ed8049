/*
 * Data-contract enum in which Verification is 0 and Dialog is 1 by default.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public enum ActionType
    {
        Verification,
        Dialog
    }
}
