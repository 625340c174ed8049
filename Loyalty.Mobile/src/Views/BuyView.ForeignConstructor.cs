/*
 * Gives BuyView a parameterless constructor that does nothing but build the page's XAML-declared
 * content.
 */
using Autofac;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Custom;
using Loyalty.Mobile.Views.Devices;
using Loyalty.Mobile.Views.Exchange;
using Loyalty.Mobile.Views.Exchange.BundleBuy;
using Loyalty.Mobile.Views.Exchange.BundleBuy.BuyTypes;
using Loyalty.Mobile.Views.Exchange.ExpressPayment;
using Loyalty.Mobile.Views.Statements;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyView : DisposableView
    {
		public BuyView()
        {
			// InitializeComponent is generated from the page's XAML and creates its declared
			// elements, so any code that uses named elements has to run after this call.
			InitializeComponent();
		}
    }
}
