
namespace Loyalty.Mobile.ViewModels
{
    /// <summary>
    /// Options delivered by the server. StorePickerViewModel reads IsStoreNameAvailable once in its
    /// constructor, so a later change reaches only pickers built afterwards.
    /// FeedbackAttachmentKBytesCount limits each file in kilobytes, while FeedbackAttachmentsCount
    /// limits how many files are sent.
    /// </summary>
    public class SettingsModel
    {
        /// <summary>
        /// Опции отображения купонов
        /// </summary>
        public bool IsVisibleCoupons { get; set; }
        /// <summary>
        /// Опции отображения раздела "Персональный ассортимент"
        /// </summary>
        public bool IsVisibleFavoriteItems { get; set; }
        /// <summary>
        /// Опция включения возможности выбора информации(адреса и часы работы) о магазинах
        /// </summary>
        public bool IsStoreNameAvailable { get; set; }
        /// <summary>
        /// Тип штриходов, доступных к обработке.
        /// </summary>
        public string CodeType { get; set; }
        /// <summary>
        /// Уровень коррекции QR кода
        /// </summary>
        public string ErrorCorrectionLevel { get; set; }
        /// <summary>
        /// Включен ли прайс чекер
        /// </summary>
        public bool PricecheckerEnabled { get; set; }
        /// <summary>
        /// Максимально разрешённое количество файлов в форме обратной связи
        /// </summary>
        public int FeedbackAttachmentsCount { get; set; }
        /// <summary>
        /// Максимально разрешённый размер файла в форме обратной связи
        /// </summary>
        public int FeedbackAttachmentKBytesCount { get; set; }
        /// <summary>
        /// Включена ли форма обратной связи
        /// </summary>
        public bool FeedbackEnabled { get; set; }
        /// <summary>
        /// Описание на экране формы обратной связи
        /// </summary>
        public string FeedbackDescription { get; set; }
        /// <summary>
        /// Номер для обратной связи
        /// </summary>
        public string SupportPhoneNumber { get; set; }
        /// <summary>
        /// Имеет ли учетная запись Customer записи в СА.
        /// </summary>
        public bool IsAuthorized { get; set; }
    }
}
