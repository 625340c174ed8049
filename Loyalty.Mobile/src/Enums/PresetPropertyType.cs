/*
 * Single member MODE, marked EnumMember for data contract serialization.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Enums
{
    public enum PresetPropertyType
    {
        [EnumMember]
        MODE
    }
}
