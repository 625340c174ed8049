/*
 * Month names numbered 1 to 12, so a month number casts straight to its member.
 */
namespace Loyalty.Mobile.Enums
{
    public enum Months
    {
        январь = 1,
        февраль,
        март,
        апрель,
        май,
        июнь,
        июль,
        август,
        сентябрь,
        октябрь,
        ноябрь,
        декабрь
    }
}
