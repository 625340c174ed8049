namespace Loyalty.Mobile.ViewModels.Args
{
    /// <summary>
    /// Результат подтверждения кода подтверждения.
    /// </summary>
    public class ConfirmationCodeConfirmedEventArgs
    {
        /// <summary>
        /// Авторизационный токен.
        /// </summary>
        public string AuthorizationToken { get; set; }

        /// <summary>
        /// Шаблон пароля.
        /// </summary>
        public string PasswordPattern { get; set; }

        /// <summary>
        /// Описание шаблона пароля.
        /// </summary>
        public string PasswordDescription { get; set; }
    }
}
