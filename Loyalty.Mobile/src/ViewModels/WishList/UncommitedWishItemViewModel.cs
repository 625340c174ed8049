/*
 * Wish-list entry being typed before it is saved. Its Id is always -1, and only Title raises
 * change notifications through SetProperty.
 */
using System.Runtime.CompilerServices;
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels.WishList
{
    public class UncommitedWishItemViewModel : BindableBaseViewModel, IWishItem
    {
        #region -- Private helpers --
        private string _title;
        #endregion

        #region -- Public properties --
        public long? Id { get; } = -1;

        public virtual string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        #endregion
    }
}
