/*
 * Bindable model of one loyalty card whose properties raise change notifications through
 * SetProperty. Two events report blocking and main-card assignment. Captions for the card template
 * are read from resources once per instance. Update copies state from another instance onto this
 * one, so an object already bound to the view can be refreshed in place.
 */
using System;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels
{
    public class CardViewModel : BindableBaseViewModel, IPermanent, ISelfUpdatable<CardViewModel>
    {
        private DateTime? mExpirationDate;
        private string mNumber;
        private bool mIsActive;
        private bool mIsBlocked;
        private long mId;
        private string mReasonBlocking;
        private DateTime? mActivationDate;
        private bool mCanPayBonuses;
        private bool mIsMainCard;

        public virtual event EventHandler BlockStatusChanged;
        public virtual event EventHandler MainStatusSet;

        public DateTime? ExpirationDate
        {
            get => mExpirationDate;
            set => SetProperty(ref mExpirationDate, value);
        }
        public string Number
        {
            get => mNumber;
            set => SetProperty(ref mNumber, value);
        }
        public bool IsActive
        {
            get => mIsActive;
            set => SetProperty(ref mIsActive, value);
        }
        public bool IsBlocked
        {
            get => mIsBlocked;
            set => SetProperty(ref mIsBlocked, value);
        }
        public long Id
        {
            get => mId;
            set => SetProperty(ref mId, value);
        }
        public string ReasonBlocking
        {
            get => mReasonBlocking;
            set => SetProperty(ref mReasonBlocking, value);
        }
        public DateTime? ActivationDate
        {
            get => mActivationDate;
            set => SetProperty(ref mActivationDate, value);
        }

        public bool CanPayBonuses
        {
            get => mCanPayBonuses;
            private set => SetProperty(ref mCanPayBonuses, value);
        }

        /// <summary>
        /// The event fires on every assignment of true, even when the card was already main,
        /// because the result of SetProperty isn't checked. Assigning false never fires it.
        /// </summary>
        public bool IsMainCard
        {
            get => mIsMainCard;
            set
            {
                SetProperty(ref mIsMainCard, value);

                if (!value)
                    return;

                MainStatusSet?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compares calendar dates only: a card expiring yesterday is expired, one expiring today
        /// is not, and a missing date means not expired.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                if (ExpirationDate == null)
                    return false;

                return ExpirationDate.Value.Date < DateTime.Now.Date;
            }
        }

        public int OrderNumber { get; set; }

        public bool IsPermanent { get; set; }

        public virtual bool IsVirtual { get; set; }

        public string CardNumber { get; } = AppResources.CardNumber;
        /// <summary>
        /// Lower-cased with the invariant culture once, when the instance is created.
        /// </summary>
        public string DisplayCard { get; } = AppResources.DisplayCard.ToLowerInvariant();
        public string MainCard { get; } = AppResources.MainCard.ToLowerInvariant();
        public string BlockCardCaption { get; } = AppResources.BlockCard.ToLowerInvariant();
        public string CardIsBlocked { get; } = AppResources.CardIsBlocked.ToLowerInvariant();
        public string CardExpired { get; } = AppResources.CardExpired.ToLowerInvariant();

        /// <summary>
        /// Changes only local state and then notifies listeners; no service is called.
        /// </summary>
        public virtual void BlockCard()
        {
            IsBlocked = true;
            BlockStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Number, OrderNumber, IsPermanent and CanPayBonuses keep this instance's values. Copying
        /// an IsMainCard of true raises MainStatusSet here.
        /// </summary>
        public void Update(CardViewModel source)
        {
            ExpirationDate = source.ExpirationDate;
            IsActive = source.IsActive;
            IsBlocked = source.IsBlocked;
            Id = source.Id;
            ReasonBlocking = source.ReasonBlocking;
            ActivationDate = source.ActivationDate;
            IsMainCard = source.IsMainCard;
            IsVirtual = source.IsVirtual;
        }
    }
}
