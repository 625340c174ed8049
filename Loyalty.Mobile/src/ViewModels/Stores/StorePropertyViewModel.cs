/*
 * Store property that also carries an Id, a Position and the IsPermanent flag of IPermanent.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;

namespace Loyalty.Mobile.ViewModels.Stores
{
	public class StorePropertyViewModel : StoreBasePropertyViewModel, IPermanent
	{
		public long Id { get; set; }
		public bool IsPermanent { get; set; }
		public int Position { get; set; }
	}
}
