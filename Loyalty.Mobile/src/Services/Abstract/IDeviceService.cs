/*
 * Device hooks: platform kind, device token, hiding the keyboard, API level and opening settings.
 */
using Loyalty.Mobile.Enums;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IDeviceService
    {
        PlatformTypes Platform { get; }

        string GetDeviceToken();

        void HideSoftInput();

        int GetApiVersion();

        void ShowSettings();
    }
}
