/*
 * Switches screen orientation to portrait or landscape.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface IOrientationService
    {
        void SetPortrait();
        void SetLandscape();
    }
}
