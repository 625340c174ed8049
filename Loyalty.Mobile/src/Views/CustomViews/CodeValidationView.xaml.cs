/*
 * Renders a row of code-digit slots and fills them from an on-screen numeric keyboard. Setting
 * DigitsCount builds the slots in RootStack from the CodeDigitTemplate resource. Digit presses
 * write into the first empty slot. Delete presses clear the last filled slot. When a press fills
 * the final slot, the whole code string is passed to CodeCompleteCommand.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Loyalty.Mobile.Views.Args;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeValidationView
    {
        public static readonly BindableProperty DigitsCountProperty = BindableProperty.Create(
            nameof(DigitsCount),
            typeof(int),
            typeof(CodeValidationView),
            propertyChanged: DigitsCountPropertyChanged);

        public static readonly BindableProperty CodeCompleteCommandProperty = BindableProperty.Create(
            nameof(CodeCompleteCommand),
            typeof(ICommand),
            typeof(CodeValidationView));

        public int DigitsCount
        {
            get => (int)GetValue(DigitsCountProperty);
            set => SetValue(DigitsCountProperty, value);
        }

        public ICommand CodeCompleteCommand
        {
            get => (ICommand)GetValue(CodeCompleteCommandProperty);
            set => SetValue(CodeCompleteCommandProperty, value);
        }

        public CodeValidationView()
        {
            InitializeComponent();
        }

        private static void DigitsCountPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as CodeValidationView;

            // Non-positive or non-int counts add no slots.
            if (view == null || !(newValue is int) || (int)newValue <= 0)
                return;

            for (var i = 0; i < (int)newValue; i++)
            {
                // The template lookup happens on every iteration. A missing template, or content
                // that is not a View, stops slot creation early.
                var digitTemplate = view.Resources["CodeDigitTemplate"] as DataTemplate;

                if (digitTemplate == null)
                    break;

                var element = digitTemplate.CreateContent() as View;

                if (element == null)
                    break;

                view.RootStack.Children.Add(element);
            }
        }

        private void NumericKeyboardView_OnDigitPressed(object sender, KeyboardKeyPressedEventArgs e)
        {
            var code = string.Empty;
            var filledDigits = 0;

            // Slots are scanned in order. Filled labels contribute their text, and the pressed key
            // goes into the first empty label before the scan stops.
            foreach (var item in RootStack.Children)
            {
                var label = GetDigitLabel(item);

                if (!string.IsNullOrEmpty(label?.Text))
                {
                    code += label.Text;
                    filledDigits++;
                    continue;
                }

                code += label.Text = e.Key;
                break;
            }

            // For example, with DigitsCount 4 and three slots already filled, filledDigits is 3,
            // which equals 4 - 1. The four-character code, including the new key, is then sent to
            // the command.
            if (filledDigits != DigitsCount - 1)
                return;

            CodeCompleteCommand?.Execute(code);
        }

        private void NumericKeyboardView_OnDelPressed(object sender, EventArgs e)
        {
            // The reverse scan means only the most recently filled slot is cleared.
            foreach (var item in RootStack.Children.Reverse())
            {
                var label = GetDigitLabel(item);

                if (!string.IsNullOrEmpty(label?.Text))
                {
                    label.Text = null;
                    break;
                }
            }
        }

        /// <summary>
        /// Each slot built from the template is expected to contain a Label named DigitLabel.
        /// </summary>
        private Label GetDigitLabel(View view)
        {
            return view.FindByName<Label>("DigitLabel");
        }
    }
}
