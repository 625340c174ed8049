/*
 * Android registration of the data-share service; here Set keeps none of the given pairs and Get
 * returns an empty string for every key.
 */
using System.Collections.Generic;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.DataShareService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    internal class DataShareService : IDataShareService
    {
        public void Set(IEnumerable<(string, string)> pairs)
        {
        }

        public string Get(string key)
        {
            return string.Empty;
        }
    }
}
