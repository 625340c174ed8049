/*
 * Bindable wish-list good holding an id, title, quantity and gotten flag. Each quantity or gotten
 * change first updates the bound property, which notifies the UI. It then passes the repository an
 * update action keyed by Id, which runs on a background task.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.ViewModels
{
    public class WishListGoodViewModel : BindableBaseViewModel, IWishItem
    {
        #region -- Private helpers --
        private IWishListRepository _wishListRepository;
        private IMapper _mapper;
        #endregion

        #region -- Public properties --

        private long? _id;
        public virtual long? Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private string _title;
        public virtual string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private int _quantity;
        public virtual int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        private bool _isGotten;
        public virtual bool IsGotten
        {
            get => _isGotten;
            set => SetProperty(ref _isGotten, value);
        }


        #endregion


        #region -- Constructor --

        public WishListGoodViewModel(IMapper mapper, IWishListRepository wishListRepository)
        {
            _wishListRepository = wishListRepository;
            _mapper = mapper;
            // Sets the backing field directly, so a new item starts at quantity 1 without raising
            // a change notification.
            _quantity = 1;
        }

        #endregion

        private Task UpdateWishAsync(Action<WishListGoodModel> action)
        {
            var model = _mapper.Map<WishListGoodModel>(this);
            // The repository call runs on the thread pool through Task.Run, wrapped by
            // WithTryAsync.
            return CommonFuncExtentions.WithTryAsync(() => Task.Run(() =>
            {
                _wishListRepository.UpdateWish(Id, action);
            }));
        }

        public virtual Task IncreaseQuantityAsync()
        {
            // The new value is captured in a local, so the action writes exactly that number.
            // Going from 2 to 3 stores 3 even if Quantity changes again before the action runs.
            var quantity = ++Quantity;
            return UpdateWishAsync(x => x.Quantity = quantity);
        }

        public virtual Task DecreaseQuantityAsync()
        {
            // Quantity never drops below 1 here; at 1 the call does nothing and nothing is
            // written.
            if (Quantity == 1)
                return Task.CompletedTask;
            var quantity = --Quantity;
            return UpdateWishAsync(x => x.Quantity = quantity);
        }

        public virtual Task GetItemAsync()
        {
            IsGotten = !IsGotten;
            // Unlike the quantity methods, the action reads IsGotten when the repository invokes
            // it, not when it is toggled.
            return UpdateWishAsync(x => x.IsGotten = IsGotten);
        }
    }
}
