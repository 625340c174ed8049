/*
 * Holds a customer's loyalty balance figures as bindable properties. HomeViewModel keeps one
 * instance for the life of the page and calls Update with each indicator the update service
 * delivers, so bindings see changes in place instead of a new object.
 */
namespace Loyalty.Mobile.ViewModels
{
	using Loyalty.Mobile.ViewModels.Abstract;
	using Loyalty.Mobile.ViewModels.Extensions;

	public class IndicatorViewModel : BindableBaseViewModel
	{
		#region Private Fields
		private long _id;
		private decimal _amount;
		private string _accurateAmount;
		private decimal _bonus;
		private decimal _savedMoneyAmount;
		private decimal _spentBonuses;
		private string _accurateSpentBonuses;
		private decimal _burnedBonuses;
		private string _accurateBurnedBonuses;
		private decimal _bonusRate;
		private string _currencySign;
		private decimal _deferred;
		private int _bonusAccuracy;
		#endregion

		#region Props
		public long Id
		{
			get => _id;
			set => SetProperty(ref _id, value);
		}

		public decimal Amount
		{
			get => _amount;
			set => SetProperty(ref _amount, value);
		}

		public string AccurateAmount
		{
			get => _accurateAmount;
			set => SetProperty(ref _accurateAmount, value);
		}

		public decimal Bonus
		{
			get => _bonus;
			set => SetProperty(ref _bonus, value);
		}

		public decimal SavedMoneyAmount
		{
			get => _savedMoneyAmount;
			set => SetProperty(ref _savedMoneyAmount, value);
		}

		public decimal SpentBonuses
		{
			get => _spentBonuses;
			set => SetProperty(ref _spentBonuses, value);
		}

		public string AccurateSpentBonuses
		{
			get => _accurateSpentBonuses;
			set => SetProperty(ref _accurateSpentBonuses, value);
		}

		public decimal BurnedBonuses
		{
			get => _burnedBonuses;
			set => SetProperty(ref _burnedBonuses, value);
		}

		public string AccurateBurnedBonuses
		{
			get => _accurateBurnedBonuses;
			set => SetProperty(ref _accurateBurnedBonuses, value);
		}

		public decimal BonusRate
		{
			get => _bonusRate;
			set => SetProperty(ref _bonusRate, value);
		}

		public string CurrencySign
		{
			get => _currencySign;
			set => SetProperty(ref _currencySign, value);
		}

		public decimal Deferred
		{
			get => _deferred;
			set => SetProperty(ref _deferred, value);
		}

		public int BonusAccuracy
		{
			get => _bonusAccuracy;
			set => SetProperty(ref _bonusAccuracy, value);
		}


		/// <summary>
		/// Copies every numeric field and the currency sign from source, then rebuilds the three
		/// Accurate strings instead of copying them. BonusAccuracy is assigned before the
		/// formatting lines, so the strings use the source's accuracy rather than the previous one.
		/// Property change is raised per property through SetProperty.
		/// </summary>
		public virtual void Update(IndicatorViewModel source)
		{
			Id = source._id;
			Amount = source.Amount;
			Bonus = source.Bonus;
			SavedMoneyAmount = source.SavedMoneyAmount;
			SpentBonuses = source.SpentBonuses;
			BurnedBonuses = source.BurnedBonuses;
			BonusRate = source.BonusRate;
			CurrencySign = source.CurrencySign;
			Deferred = source.Deferred;
			BonusAccuracy = source.BonusAccuracy;

			// Only Amount, SpentBonuses and BurnedBonuses get a formatted string. Bonus,
			// SavedMoneyAmount and Deferred remain raw decimals.
			AccurateAmount = source.Amount.GetAccurateBonusesStringValue(BonusAccuracy);
			AccurateSpentBonuses = source.SpentBonuses.GetAccurateBonusesStringValue(BonusAccuracy);
			AccurateBurnedBonuses = source.BurnedBonuses.GetAccurateBonusesStringValue(BonusAccuracy);
		}
		#endregion
	}
}
