namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        private sealed partial class gr
        {
            internal ProfileView root;
            internal object[] parentValues;
        }
    }
}
