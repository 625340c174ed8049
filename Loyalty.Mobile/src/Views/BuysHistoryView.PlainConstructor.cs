/*
 * Declares a DisposableView subclass whose XAML is compiled at build time and loaded by its
 * constructor.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Selectors;

using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
	[XamlCompilationAttribute(XamlCompilationOptions.Compile)]
	public partial class BuysHistoryView : DisposableView
	{
		public BuysHistoryView()
		{
			// Builds the controls declared in XAML; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
