/*
 * Bonus entry with no overrides, so SetChequeViewModel returns null.
 */
namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class NotImplementedBonusViewModel: BonusViewModel { }
}
