#pragma warning disable 1591

namespace Loyalty.Mobile.DalriVel.Droid {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.2.4.160")]
	public partial class Resource {
		static Resource() {
            Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
	}
}
