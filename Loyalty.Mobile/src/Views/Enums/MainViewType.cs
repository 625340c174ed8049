/*
 * Main view kinds Default, MainCard and Push, numbered from zero.
 */
namespace Loyalty.Mobile.Views.Enums
{
    public enum MainViewType
    {
        Default, MainCard, Push
    }
}
