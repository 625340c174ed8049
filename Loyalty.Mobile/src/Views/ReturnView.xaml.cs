/*
 * Code-behind for a compiled XAML view that builds its layout and passes back-arrow taps to shared
 * navigation.
 */
using Loyalty.Mobile.Views.Infrastructure;
using System;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReturnView : DisposableView
	{
		public ReturnView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Calls BackwardAsync on the shared navigation instance with 1.
		/// </summary>
		void BackArrow_Tapped(object sender, EventArgs e) =>
			ViewNavigation.Instance.BackwardAsync(1);
	}
}
