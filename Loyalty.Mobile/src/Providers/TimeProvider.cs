using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.Providers
{
    /// <summary>
    /// Fixed timing values. Notifications are restored after a three-second delay.
    /// </summary>
    public class TimeProvider : ITimeProvider
    {
        /// <summary>
        /// Возвращает задержку в секундах перед восстановлением уведомлений.
        /// </summary>
        public int WaitForNotificationsRestoreDelaySec => 3;
    }
}
