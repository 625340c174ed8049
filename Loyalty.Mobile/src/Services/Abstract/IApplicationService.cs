/*
 * Platform hooks: main page size, exiting the app and showing a toast text.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface IApplicationService
    {
        double GetMainPageWidth();

        double GetMainPageHeight();

        void ExitApplication();

        void ShowToast(string text);
    }
}
