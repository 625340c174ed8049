/*
 * Adapter that puts Xamarin.Essentials SecureStorage behind ISecureStorage, forwarding every call
 * unchanged so that code depending on the interface can use another store.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Loyalty.Mobile.ViewModels.Adapters
{
    public class XamarinSecureStorage : ISecureStorage
    {
        public Task<string> GetAsync(string key)
        {
            return SecureStorage.GetAsync(key);
        }

        public bool Remove(string key)
        {
            return SecureStorage.Remove(key);
        }

        public void RemoveAll()
        {
            SecureStorage.RemoveAll();
        }

        public Task SetAsync(string key, string value)
        {
            return SecureStorage.SetAsync(key, value);
        }
    }
}
