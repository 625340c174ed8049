/*
 * Platform values for IDeviceService.Platform; Deafult is 0, then Android and IOs.
 */
namespace Loyalty.Mobile.Enums
{
    public enum PlatformTypes
    {
        Deafult,
        Android,
        IOs
    }
}
