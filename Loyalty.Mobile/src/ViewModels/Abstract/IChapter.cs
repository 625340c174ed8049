/*
 * A titled section with a selection callback, OnSelected.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IChapter
    {
        string Title { get; }

        void OnSelected();
    }
}
