/*
 * Lets the nested date-chooser template factory hold the owning ProfileView and an object array.
 */
namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        private sealed partial class DateChooserTemplateFactory
        {
            internal ProfileView root;
            internal object[] parentValues;
        }
    }
}
