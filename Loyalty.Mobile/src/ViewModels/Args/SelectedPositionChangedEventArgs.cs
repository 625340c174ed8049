using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    /// <summary>
    /// Both flags default to false, so a plain selection is neither initialization nor a location
    /// refresh.
    /// </summary>
    public class SelectedPositionChangedEventArgs:EventArgs
    {
        /// <summary>
        /// Зависимая позиция
        /// </summary>
        public PositionItemViewModel SelectedDependencyItem { get; set; }

        /// <summary>
        /// Выбранная позиция.
        /// </summary>
        public PositionItemViewModel SelectedItem { get; set; }

        /// <summary>
        /// Признак инициализации компонента.
        /// </summary>
        public bool IsInitialization { get; set; } = false;

        /// <summary>
        /// Результат обновления местоположения (Город, адрес, улица).
        /// </summary>
        public bool SameLocatioUpdate { get; set; } = false;
    }
}
