using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// An entry drawn without its underline; the counterpart of EditorNonUnderline.
    /// </summary>
    public class NonBorderedEntry : Entry
    {
    }
}
