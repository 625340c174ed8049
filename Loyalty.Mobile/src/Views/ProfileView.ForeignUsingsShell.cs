using Loyalty.Mobile.Constants;
using Loyalty.Mobile.Services;
using Plugin.FirebasePushNotification; 
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization; 
using Xamarin.Forms; 
using Xamarin.Forms.Xaml; 

namespace Loyalty.Mobile.Views { 
	[XamlCompilation(XamlCompilationOptions.Compile)] 
	public partial class ProfileView : DisposableView {
	}
}
