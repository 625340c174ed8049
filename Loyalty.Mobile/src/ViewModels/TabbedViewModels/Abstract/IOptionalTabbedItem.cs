namespace Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract
{
    /// <summary>
    /// A tab the settings may hide; the ones not on the bottom bar are listed under More.
    /// </summary>
    public interface IOptionalTabbedItem : ViewModels.Abstract.ITabbedItem
    {
    }
}
