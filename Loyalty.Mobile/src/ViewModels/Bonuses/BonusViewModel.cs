/*
 * Abstract bindable base for bonus transaction entries. Its six backing fields are exposed through
 * SetProperty. ChequeViewModel, InDetail, IsTimeRestricted and IsDelayed are plain auto-properties
 * that do not go through SetProperty. Subclasses override SetChequeViewModel to build a cheque
 * view model from the factory and store it.
 */
using AutoMapper;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using System;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public abstract class BonusViewModel : BindableBaseViewModel, ITransactionItem
    {
        #region Поля

        private int _id;

        private long? _chequeId;
        private string _bonuses;
        private DateTime _date;
        private DateTime? _validationDate;
        private DateTime? _validDateTime;

        #endregion Поля

        #region Свойства

        /// <summary>
        /// The property setters below go through SetProperty from the base class, so each one
        /// writes its backing field through that helper rather than assigning it directly.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public virtual long? ChequeId
        {
            get { return _chequeId; }
            set { SetProperty(ref _chequeId, value); }
        }

        public string Bonuses
        {
            get { return _bonuses; }
            set { SetProperty(ref _bonuses, value); }
        }

        public DateTime Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }

        /// <summary>
        /// SystemBonusDetailHandler reads ValidationDate as the start of availability; either date
        /// may be null.
        /// </summary>
        public DateTime? ValidationDate
        {
            get { return _validationDate; }
            set { SetProperty(ref _validationDate, value); }
        }

        public DateTime? ValidDateTime
        {
            get { return _validDateTime; }
            set { SetProperty(ref _validDateTime, value); }
        }

        /// <summary>
        /// This property is virtual so it can be overridden, and it is assigned by the
        /// SetChequeViewModel overrides.
        /// </summary>
        public virtual ChequeViewModel ChequeViewModel { get; set; }

        public string InDetail { get; set; }

        public bool IsTimeRestricted { get; set; }

        public bool IsDelayed { get; set; }

        #endregion Свойства

        /// <summary>
        /// Every instance starts with InDetail set to the localized resource, lower-cased with the
        /// invariant culture so that the result does not depend on the device culture.
        /// </summary>
        protected BonusViewModel() => InDetail = AppResources.InDetail.ToLowerInvariant();

        /// <summary>
        /// Base behaviour for bonus kinds with no cheque: returns null and leaves ChequeViewModel
        /// unchanged. Overrides assign the factory result to ChequeViewModel and return it in the
        /// same expression.
        /// </summary>
        public virtual ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper,
                                                          IChequeViewModelFactory chequeViewModelFactory) => null;
    }
}
