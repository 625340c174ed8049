using Loyalty.Mobile.ViewModels.Stores;
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.Args
{
    /// <summary>
    /// Результат поиска магазинов.
    /// </summary>
    public class StoreUpdatedEventArg : EventArgs
    {
        /// <summary>
        /// Список магазинов, удовлетворяющих критерию поиска.
        /// </summary>
        public IEnumerable<StoreViewModel> Stores { get; set; }

        /// <summary>
        /// Признак обновлениея даных по местоположению (Город, адрес, улица).
        /// </summary>
        public bool SameLocationUpdate { get; set; } = false;
    }
}
