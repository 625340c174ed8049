namespace Loyalty.Mobile.ViewModels
{
    /// <summary>
    /// Представляет название населенного пункта
    /// </summary>
    public class LocalityItemViewModel : PositionItemViewModel
    {
        /// <summary>
        /// Конструктор. Инициализирует поля и свойства класса <see cref="LocalityItemViewModel"/>.
        /// </summary>
        public LocalityItemViewModel()
            : base()
        { }
    }
}
