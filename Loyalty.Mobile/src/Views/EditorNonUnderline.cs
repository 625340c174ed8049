/*
 * An editor whose keyboard capitalizes sentences and enables spellcheck and suggestions, set once
 * at construction.
 */
namespace Loyalty.Mobile.Views
{
    using Xamarin.Forms;

    public class EditorNonUnderline : Editor
    {
        public EditorNonUnderline()
        {
            Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence | KeyboardFlags.Spellcheck | KeyboardFlags.Suggestions);
        }
    }
}
