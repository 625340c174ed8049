/*
 * Looks up localized strings in the AppResources resource set of the assembly that contains
 * MainViewModel. It uses the culture named by the customer provider, which is fixed at
 * construction.
 */
using System.Globalization;
using System.Resources;
using Loyalty.Mobile.ViewModels;

namespace Loyalty.Mobile.DalriVel.Droid.DependencyServices
{
    using Providers;

    public class LocalizationService
    {
        readonly ResourceManager mResourceManager;
        readonly CultureInfo mCi;
        readonly string mResourceId = "Loyalty.Mobile.Resources.AppResources";

        public LocalizationService(ICustomerProvider customerProvider)
        {
            mResourceManager = new ResourceManager(mResourceId, typeof(MainViewModel).Assembly);
            mCi = new CultureInfo(customerProvider.Culture);
        }

        /// <summary>
        /// A null or empty name returns an empty string. A name with no resource returns the name
        /// itself, so a missing "Login" yields "Login".
        /// </summary>
        public virtual string GetValue(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return string.Empty;
            }

            return mResourceManager.GetString(propertyName, mCi) ?? propertyName;
        }
    }
}
