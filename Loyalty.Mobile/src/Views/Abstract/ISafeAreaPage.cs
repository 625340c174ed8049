/*
 * Page that accepts top and bottom safe-area margins separately.
 */
namespace Loyalty.Mobile.Views.Abstract
{
    public interface ISafeAreaPage
    { 
        void SetSafeAreaTopMargin(double value);
        void SetSafeAreaBottomMargin(double value);
    }
}
