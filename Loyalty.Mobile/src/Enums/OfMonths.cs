/*
 * A second set of month names, also numbered 1 to 12 to match month numbers.
 */
namespace Loyalty.Mobile.Enums
{
    public enum OfMonths
    {
        Января = 1,
        Февраля,
        Марта,
        Апреля,
        Мая,
        Июня,
        Июля,
        Августа,
        Сентября,
        Октября,
        Ноября,
        Декабря
    }
}
