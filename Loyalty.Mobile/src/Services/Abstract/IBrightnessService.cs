/*
 * Reads and sets screen brightness, optionally keeping the screen on.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface IBrightnessService
    {
        float GetCurrentBrightness();

        void SetBrightness(float brightness, bool keepScreenOn);
    }
}
