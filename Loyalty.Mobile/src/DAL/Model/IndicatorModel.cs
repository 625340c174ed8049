/*
 * Holds one row of figures in the Indicators table: decimal amounts and a rate, a currency sign as
 * text and an integer BonusAccuracy. The Id is supplied by the caller, not generated.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("Indicators")]
    public class IndicatorModel : IEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        public decimal Amount { get; set; }

        public decimal Bonus { get; set; }

        public decimal BurnedBonuses { get; set; }

        public decimal SpentBonuses { get; set; }

        public decimal SavedMoneyAmount { get; set; }

        public decimal BonusRate { get; set; }

        public string CurrencySign { get; set; }

        public decimal Deferred { get; set; }

        public int BonusAccuracy { get; set; }
    }
}
