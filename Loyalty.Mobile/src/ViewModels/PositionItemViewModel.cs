/*
 * Abstract base for list entries that carry an id, a name and a domestic flag.
 */
namespace Loyalty.Mobile.ViewModels
{
    public abstract class PositionItemViewModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public bool IsDomestic { get; set; }
    }
}
