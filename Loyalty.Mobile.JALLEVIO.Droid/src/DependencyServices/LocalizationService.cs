/*
 * Looks up localized UI strings from the shared resource set in the culture named by the customer
 * provider, which is read once when the service is built.
 */
using System.Resources;
using System.Globalization;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Providers;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.LocalizationService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public class LocalizationService
    {
        private ResourceManager mResourceManager;
        private CultureInfo mCi; 
        
        private const string mResourceId = "Loyalty.Mobile.Resources.AppResources";

        public LocalizationService(ICustomerProvider customerProvider)
		{
            mResourceManager = new ResourceManager(mResourceId, typeof(MainViewModel).Assembly);
            mCi = new CultureInfo(customerProvider.Culture);
        }

        public virtual string GetValue(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return string.Empty;
            }

            var text = mResourceManager.GetString(propertyName, mCi);

            // An empty key yields an empty string, and a key with no resource entry comes back as
            // the key itself, so missing translations show their key instead of null.
            return text ?? propertyName;
        }
    }
}
