/*
 * Drives a wish-list screen whose single bindable collection holds, in order, the rows still
 * wanted (committed goods and unsaved entries), then a shared header row, then the rows marked as
 * gotten. Commands from the view insert, commit, toggle, reorder and remove rows in that
 * collection, while _gottenItems records which displayed rows are in the gotten section so
 * positions can be found by subtraction from the end. Saving, removing and loading go through the
 * repository inside Task.Run, mapped to and from WishListGoodModel with AutoMapper.
 * InitiallyUpdateAsync fills the collection once, and the other handlers assume and keep the
 * layout it builds, showing a splash when the collection is empty.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.WishList;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class WishListViewModel : BindableBaseViewModel
    {
        private IWishListRepository _wishListRepository;
        private IMapper _mapper;
        /// <summary>
        /// Set on the first call of InitiallyUpdateAsync, before loading starts, so later calls
        /// return at once.
        /// </summary>
        private bool _initiallyUpdated;
        /// <summary>
        /// A single header instance is reused, so Remove can take it out of WishAndGottenItems by
        /// reference when the gotten section becomes empty.
        /// </summary>
        protected IWishItem _gottenItemsHeader;
        /// <summary>
        /// Rows currently in the gotten section. Its Count plus one for the header is how far that
        /// section reaches back from the end of WishAndGottenItems. Order here follows when rows
        /// were added, not Id.
        /// </summary>
        protected List<IWishItem> _gottenItems;
        private ObservableCollection<IWishItem> _wishAndGottenItems;
        private bool _isSplashVisible;

        public ICustomerProvider CustomerProvider { get; }
        public ObservableCollection<IWishItem> WishAndGottenItems
        {
            get => _wishAndGottenItems;
            set => SetProperty(ref _wishAndGottenItems, value);
        }

        public ICommand AddItemCommand { get; }
        public ICommand CommitItemCommand { get; }
        public string SplashHeader { get; }
        public string SplashDescription { get; }
        public bool IsSplashVisible
        {
            get => _isSplashVisible;
            set => SetProperty(ref _isSplashVisible, value);
        }
        public ICommand GetItemCommand { get; }
        public ICommand RemoveCommitedItemCommand { get; }
        public ICommand RemoveUncommitedItemCommand { get; }
        public ICommand IncreaseQuantityCommand { get; }
        public ICommand DecreaseQuantityCommand { get; }

        /// <summary>
        /// Resolved from the Xamarin DependencyService when the view model is built. Only its
        /// Platform is read, to choose how a toggled row is moved.
        /// </summary>
        protected IDeviceService _deviceService = DependencyService.Get<IDeviceService>();

        public WishListViewModel(ICustomerProvider customerProvider, IMapper mapper, IWishListRepository wishListRepository)
        {
            _wishListRepository = wishListRepository;
            _mapper = mapper;
            _gottenItems = new List<IWishItem>();
            _gottenItemsHeader = new GottenHeaderViewModel();
            SplashHeader = AppResources.WishListSplashHeader;
            SplashDescription = AppResources.WishListSplashDescription;

            CustomerProvider = customerProvider;
            WishAndGottenItems = new ObservableCollection<IWishItem>();

            AddItemCommand = new Command(AddItemCommandHandler);
            // Command takes a synchronous delegate, so each async handler is awaited inside an
            // async lambda.
            CommitItemCommand = new Command(async (parameter) => await CommitItemCommandHandlerAsync(parameter).ConfigureAwait(false));
            GetItemCommand = new Command(async x => await GetItemCommandHandlerAsync(x).ConfigureAwait(false));
            RemoveCommitedItemCommand = new Command(async x => await RemoveCommitedItemCommandHandlerAsync(x).ConfigureAwait(false));
            RemoveUncommitedItemCommand = new Command(RemoveUncommitedItemCommandHandler);
            IncreaseQuantityCommand = new Command(async x => await IncreaseQuantityCommandHandlerAsync(x).ConfigureAwait(false));
            DecreaseQuantityCommand = new Command(async x => await DecreaseQuantityCommandHandlerAsync(x).ConfigureAwait(false));
        }

        /// <summary>
        /// Обработчик команды AddItemCommand ("Список желаний" -> "Добавить товар").
        /// </summary>
        /// <param name="parameter">Добавляемый товар.</param>
        private void AddItemCommandHandler(object parameter)
        {
            IsSplashVisible = false;

            UncommitedWishItemViewModel newItem = new UncommitedWishItemViewModel();
            // New entries go at the end of the wanted section, just above the header. Example:
            // three wanted rows, the header and two gotten rows give Count 6 and index 6 - 3 = 3.
            WishAndGottenItems.Insert(GetCommitedItemIndex(), newItem);
            // A TaskCompletionSource passed as the parameter lets the view receive the inserted
            // row.
            if (parameter is TaskCompletionSource<object> taskSource)
                taskSource.TrySetResult(newItem);
        }

        protected virtual async Task IncreaseQuantityCommandHandlerAsync(object parameter)
        {
            // Any parameter that is not a committed good is ignored, and the quantity change
            // itself is left to the row.
            if (!(parameter is WishListGoodViewModel item))
                return;

            await item.IncreaseQuantityAsync();
        }
        protected virtual async Task DecreaseQuantityCommandHandlerAsync(object parameter)
        {
            if (!(parameter is WishListGoodViewModel item))
                return;

            await item.DecreaseQuantityAsync();
        }

        /// <summary>
        /// Обработчик команды CommitItemCommand ("Список желаний" -> "Несохранённый товар" (Entry) -> "Готово" (Клавиатура)).
        /// </summary>
        /// <param name="parameter">Добавляемый товар.</param>
        protected virtual async Task CommitItemCommandHandlerAsync(object parameter)
        {
            WishItemCommitedEventArgs eventData;
            UncommitedWishItemViewModel item;
            // Proceeds only when the parameter is commit event data whose UncommitedItem is an
            // unsaved entry. Otherwise nothing changes.
            if (!((eventData = parameter as WishItemCommitedEventArgs) != null)
                || ((item = eventData.UncommitedItem as UncommitedWishItemViewModel) == null))
            {
                return;
            }

            WishListGoodViewModel newItem = new WishListGoodViewModel(_mapper, _wishListRepository)
            {
                Title = eventData.Title,
            };
            // The unsaved entry is removed before the index is computed, so the index counts the
            // collection without it and the committed row lands at the end of the wanted section.
            WishAndGottenItems.Remove(item);
            WishAndGottenItems.Insert(GetCommitedItemIndex(), newItem);
            // The view receives the new row before saving starts, so it does not wait on the
            // repository.
            eventData.CommitedItemSource?.TrySetResult(newItem);

            // The row is mapped before saving. The Id returned by SaveWish is written back to the
            // row once the background save finishes.
            WishListGoodModel wishModel = _mapper.Map<WishListGoodModel>(newItem);
            Func<Task<long>> saveWish = () => Task.Run<long>(() => _wishListRepository.SaveWish(wishModel));
            newItem.Id = await saveWish
                .WithTryAsync((Action<long>)null, null)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Устанавливает видимость плейсхолдера.
        /// </summary>
        private void SetSplashVisibility()
        {
            // The splash shows only when the collection holds no row of any kind, so a lone header
            // would keep it hidden.
            IsSplashVisible = !WishAndGottenItems.Any();
        }

        /// <summary>
        /// Обработка команды GetItemCommand ("Список желаний" -> "Запланирован к покупке" / "Куплен" (Checkbox -> Value)).
        /// </summary>
        /// <param name="parameter">Купленный/не купленный товар.</param>
        protected virtual async Task GetItemCommandHandlerAsync(object parameter)
        {
            if (!(parameter is WishListGoodViewModel item))
                return;

            // IsGotten is read throughout as the state before GetItemAsync runs at the end. A row
            // about to become gotten while no row is gotten needs the header appended first, so
            // the index calculation includes it.
            if (!item.IsGotten && !_gottenItems.Any())
                WishAndGottenItems.Add(_gottenItemsHeader);

            var oldIndex = WishAndGottenItems.IndexOf(item);
            var newIndex = GetNewIndex();
            // An index equal to Count means the row belongs last. Removing and re-adding it avoids
            // inserting past the end once the removal has shrunk the collection.
            if (newIndex == WishAndGottenItems.Count)
            {
                WishAndGottenItems.Remove(item);
                WishAndGottenItems.Add(item);
            }
            else if (_deviceService.Platform.Equals(PlatformTypes.IOs))
            {
                WishAndGottenItems.Move(oldIndex, newIndex);//в iOS Remove нету вызова NotifyCollectionChanged, соотв элемент не перерисовывается
            }
            else
            {
                // GetNewIndex is called again after Remove, so it counts the shorter collection.
                // Example: wanted A(1), B(2), the header, gotten C(3). Toggling A removes it, then
                // 3 - 1 + 0 = 2 puts A between the header and C.
                WishAndGottenItems.Remove(item);
                WishAndGottenItems.Insert(GetNewIndex(), item);
            }
            // _gottenItems is updated only after the move, because GetNewIndex relies on it still
            // describing the sections as they were before the toggle.
            if (item.IsGotten)
            {
                _gottenItems.Remove(item);

                //Если последний купленный элемент был удалён, то нужно удалить и заголовок
                if (!_gottenItems.Any())
                    WishAndGottenItems.Remove(_gottenItemsHeader);
            }
            else
                _gottenItems.Add(item);

            await item.GetItemAsync();


            int GetNewIndex()
            {
                // For a row becoming gotten, the gotten section starts at Count minus its size,
                // and the row goes after each gotten row with a smaller Id. For a row returning to
                // the wanted section, its index is the number of rows with a smaller Id, leaving
                // out gotten rows and the header.
                if (!item.IsGotten)
                    return WishAndGottenItems.Count - _gottenItems.Count
                        + _gottenItems.Where(x => x.Id < item.Id).Count();
                else
                    return WishAndGottenItems.Except(_gottenItems).Except(new List<IWishItem>() { _gottenItemsHeader })
                        .Where(x => x.Id < item.Id).Count();
            }
        }

        /// <summary>
        /// Обработчик команды RemoveCommitedItemCommand ("Список желаний" -> "Запланирован к покупке" / "Куплен" (SwipeView -> LeftItems -> swipeViewItem -> Command)).
        /// </summary>
        /// <param name="parameter">Удаляемый товар.</param>
        protected virtual async Task RemoveCommitedItemCommandHandlerAsync(object parameter)
        {
            if (!(parameter is WishListGoodViewModel item))
                return;

            WishAndGottenItems.Remove(item);
            // The gotten list and the header are cleaned up only for gotten rows. A wanted row
            // simply leaves the collection.
            if (item.IsGotten)
            {
                _gottenItems.Remove(item);

                //Если последний купленный элемент был удалён, то нужно удалить и заголовок
                if (!_gottenItems.Any())
                    WishAndGottenItems.Remove(_gottenItemsHeader);
            }
            SetSplashVisibility();

            // The view changes before the repository call, and the removal then runs on a
            // background thread through WithTryAsync.
            WishListGoodModel wishModel = _mapper.Map<WishListGoodModel>(item);
            Func<Task> removeWish = () => Task.Run(() => _wishListRepository.Remove(wishModel));
            await removeWish
                .WithTryAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Обработчик команды RemoveUncommitedItemCommand ("Список желаний" -> "Несохранённый товар" (GestureRecognizer -> RightSwipe)).
        /// </summary>
        /// <param name="parameter">Удаляемый товар.</param>
        protected virtual void RemoveUncommitedItemCommandHandler(object parameter)
        {
            // AddItemCommandHandler saves nothing for unsaved entries, so removing one touches
            // only the collection.
            if (!(parameter is UncommitedWishItemViewModel item))
                return;

            WishAndGottenItems.Remove(item);
            SetSplashVisibility();
        }

        /// <summary>
        /// Определяет индекс (без учёта плейсхолдера) начала списка "Запланирован к покупке"
        /// </summary>
        /// <returns>Индекс начала списка "Запланирован к покупке"</returns>
        private int GetCommitedItemIndex() => WishAndGottenItems.Count - (_gottenItems.Any() ? _gottenItems.Count + 1 : 0);

        /// <summary>
        /// Отображение содержимого списка желаний при первом входе.
        /// </summary>
        public virtual async Task InitiallyUpdateAsync()
        {
            if (_initiallyUpdated)
                return; //если up-бар (AppToolBar) переключался с "Мой профиль" на "Список желаний", то ViewModel будет закэширована, и при втором входе этот метод не нужно вызывать
            else
                _initiallyUpdated = true;
            // The flag is set before loading, so overlapping calls also return early. FindAll runs
            // on a background thread. The success callback fills the collection, and the failure
            // callback only updates the splash.
            Func<Task<IEnumerable<WishListGoodModel>>> findAll = () => Task.Run<IEnumerable<WishListGoodModel>>(() => _wishListRepository.FindAll());
            await findAll
            .WithTryAsync(models =>
            {
                // With nothing stored, the splash is shown only if no rows were added to the
                // collection in the meantime.
                if (!models.Any())
                {
                    SetSplashVisibility();
                    return;
                }

                var itemModels = _mapper.Map<IEnumerable<WishListGoodViewModel>>(models);

                // Wanted rows come first in ascending Id, matching the order GetNewIndex assumes
                // when rows move back into that section.
                var горь = itemModels.Where(x => !x.IsGotten).OrderBy(x => x.Id).ToList();
                if (горь.Any())
                    горь.ForEach(WishAndGottenItems.Add);

                var купленное = itemModels.Where(x => x.IsGotten).OrderBy(x => x.Id).ToList();
                // The header appears only when at least one gotten row exists. Gotten rows follow
                // it in ascending Id and are tracked in _gottenItems.
                if (купленное.Any())
                    WishAndGottenItems.Add(_gottenItemsHeader);
                купленное.ForEach(x => {
                    _gottenItems.Add(x);
                    WishAndGottenItems.Add(x);
                });
            }, ex =>
            {
                // If loading fails, the screen shows the splash when the collection is empty.
                SetSplashVisibility();
            }).ConfigureAwait(false);
        }
    }
}
