using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.Providers
{
    /// <summary>
    /// Предоставляет данные для формы регистрации (например, вспомогательный url-адрес сервера).
    /// </summary>
    public class RegistrationCredentialsProvider : IRegistrationCredentialsProvider
    {
        /// <summary>
        /// Возвращает адресс лоялти.
        /// </summary>
        public string Url { get; } = "https://server.example/mobile";
    }
}
