/*
 * Builds a four-row, three-column keypad from the "DigitButtonTemplate" and "DelButtonTemplate"
 * resources, labels each key through its ClassId, then fades the background grid in. The tap
 * handlers read that ClassId back and raise OnDigitPressed with the key text, or OnDelPressed.
 */
namespace Loyalty.Mobile.Views.CustomViews
{
	using System;
	using System.Threading.Tasks;
	using Loyalty.Mobile.Views.Extensions;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NumericKeyboardView : global::Xamarin.Forms.ContentView
	{
		
		public event global::System.EventHandler<global::Loyalty.Mobile.Views.Args.KeyboardKeyPressedEventArgs> OnDigitPressed;
		
		public event global::System.EventHandler OnDelPressed;

		private string _delValue = "Del";
		
		public NumericKeyboardView()
		{
			InitializeComponent();
			BuildKeyboard();
		}

		private async void BuildKeyboard()
		{
			double digitsInRow = 3;
			// The blank slot at index 9 gets the digit template, but its empty ClassId makes
			// NumberButtonTapped ignore taps on it.
			var positions = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", string.Empty, "0", _delValue };

			for (var index = 0; index < positions.Length; index++)
			{
				var digit = positions[index];
				var templateName = digit == _delValue ? "DelButtonTemplate" : "DigitButtonTemplate";

				var item = (Resources[templateName] as DataTemplate)?.CreateContent() as View;

				// A missing template stops building the remaining keys and also skips the fade-in.
				if (item is null) return;

				item.ClassId = digit;
				
				// For example, index 7 gives 2.333, so row 2 and column Math.Round(0.333 × 3) = 1.
				double rowDouble = index / digitsInRow;
				int row = (int) rowDouble;
				int col = (int) Math.Round((rowDouble - row) * digitsInRow, 0); 
				
				Grid.SetRow(item, row);
				Grid.SetColumn(item, col);
				
				RootGrid.Children.Add(item);
			}

			await Task.Delay(300);
			
			this.ShiftOpacityTo(0, 1, 1, opacity => BackgroundColorGrid.Opacity=opacity, 150);
		}

		private void NumberButtonTapped(object sender, EventArgs e)
		{
			var view = sender as View;
			if (view is null) return;
			
			var key = view.ClassId;

			if (string.IsNullOrEmpty(key)) return;

			OnDigitPressed?.Invoke(this, new Args.KeyboardKeyPressedEventArgs() {Key = key});
		}
		
		private void DelButtonTapped(object sender, EventArgs e)
		{
			var view = sender as View;
			if (view is null) return;

			// The Del key's ClassId is "Del", so it passes this check.
			if (string.IsNullOrEmpty(view.ClassId)) return;
			
			OnDelPressed?.Invoke(this, EventArgs.Empty);
		}
	}
}
