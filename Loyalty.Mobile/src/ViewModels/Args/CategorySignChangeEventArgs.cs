/*
 * Carries a category sign together with its category id, without deriving from EventArgs.
 */
namespace Loyalty.Mobile.ViewModels.Args
{
    public class CategorySignChangeEventArgs
    {
        public string CategorySign { get; set; }

        public long CategoryId { get; set; }
    }
}
