/*
 * Entry that clears its text and takes keyboard focus about 100 ms after each new binding context,
 * and gives up focus when the context becomes null.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
    public class AutoFocusedEntry : NonBorderedEntry
    {
        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext == null)
            {
                Unfocus();
                return;
            }

            Text = null;
            await Task.Delay(100);
            Focus();
        }
    }
}
