using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    /// <summary>
    /// Результат уведомления о том, что отсутствуют данные в локальной базе данных и 
    /// была попытка их получить с сервера.
    /// </summary>
    public class LocationDataLackArgs : EventArgs
    {
        /// <summary>
        /// Результат обновления местоположения (Город, адрес, улица).
        /// </summary>
        public bool SameLocationUpdate { get; set; } = false;
    }
}
