/*
 * Supplies one integer delay, in seconds, for waiting on notification restore.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface ITimeProvider
    {
        int WaitForNotificationsRestoreDelaySec { get; }
    }
}
