using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// <inheritdoc cref="Xamarin.Essentials.SecureStorage"/>
    /// </summary>
    public interface ISecureStorage
    {
        /// <summary>
        /// <inheritdoc cref="Xamarin.Essentials.SecureStorage.GetAsync(string)"/>
        /// </summary>
        Task<string> GetAsync(string key);

        /// <summary>
        /// <inheritdoc cref="Xamarin.Essentials.SecureStorage.Remove(string)"/>
        /// </summary>
        bool Remove(string key);

        /// <summary>
        /// <inheritdoc cref="Xamarin.Essentials.SecureStorage.RemoveAll"/>
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// <inheritdoc cref="Xamarin.Essentials.SecureStorage.SetAsync(string, string)"/>
        /// </summary>
        Task SetAsync(string key, string value);
    }
}
