/*
 * Byte-sized property kinds, from Integer at 0 through Label at 8.
 */
namespace Loyalty.Mobile.Enums
{
    public enum PropertyTypes : byte
    {
        Integer,
        String,
        Date,
        Enum,
        Boolean,
        EnumMultiple,
        Phone,
        Button,
        Label
    }
}
