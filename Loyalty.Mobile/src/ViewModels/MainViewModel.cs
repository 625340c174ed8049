/*
 * Coordinates the main tabbed screen. It takes the mandatory tab items and, when one of them is a
 * container, exposes that container's children as optional items shown according to their
 * visibility. Settings are applied to every item at construction and again on each settings
 * update, until authorized, non-demo settings arrive. The selected-item setter notifies the old
 * and new tabs, and events from the home view model switch to the main card tab, or to the login
 * tab when the card is unavailable. Exiting needs two back presses within three seconds, tracked
 * through a task completion source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Infrastructure;
using Loyalty.Mobile.Infrastructure.Autofac;
using Loyalty.Mobile.Models;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
	/// <summary>
	/// Представляет бизнес-логику страницы с пагинацией
	/// </summary>
	public class MainViewModel : BindableBaseViewModel
    {
        /// <summary>
        /// A completed task means a first back press happened within the last three seconds.
        /// </summary>
        private TaskCompletionSource<bool> _applicationExitTaskSource = new TaskCompletionSource<bool>();
        protected IApplicationService _applicationService;
        private ISettingsUpdateService _settingsUpdateService;
        private ITabbedItem _selectedItem;
        private HomeViewModel _homeViewModel;
        private bool _isToolbarExtensionVisible;
        private bool _isToolbarVisible;

        /// <summary>
		/// Конструктор. Инициализирует поля и свойства класса <see cref="MainViewModel"/> 
		/// согласно переданным параметрам.
		/// </summary>
		/// <param name="items">Коллекция обязательных вкладок</param>
		/// <param name="applicationService">Сервис приложения</param>
		/// <param name="settingsUpdateService">Сервис настроек приложения</param>
		public MainViewModel(ICustomerProvider customerProvider, IEnumerable<IMandatoryTabbedItem> items, IApplicationService applicationService, ISettingsUpdateService settingsUpdateService, HomeViewModel homeViewModel, PushNotificationViewModel pushNotificationViewModel, OneTimeCodeViewModel oneTimeCodeViewModel)
        {
            this._applicationService = applicationService;
            this._settingsUpdateService = settingsUpdateService;
            this.CustomerProvider = customerProvider;

            this.PushNotificationViewModel = pushNotificationViewModel;
            this.OneTimeCodeViewModel = oneTimeCodeViewModel;

            this.HomeViewModel = homeViewModel;
            this.HomeViewModel.OnMainCardDisplayRequest += HomeViewModel_OnMainCardDisplayRequest;
            this.HomeViewModel.OnNavigation += HomeViewModel_OnNavigation;

            var optionalItems = new List<ITabbedItem>();
            // The list is reused when it already is one; otherwise a copy is made.
            var mandatoryItems = items as List<IMandatoryTabbedItem> ?? items.ToList();

            var listItems = new List<ITabbedItem>(mandatoryItems.Cast<ITabbedItem>());

            // `SingleOrDefault` throws if more than one item is a container, so at most one
            // container may be registered.
            var containerMandatoryTabbedItem = mandatoryItems.SingleOrDefault(x => x is IContainerMandatoryTabbedItem) as IContainerMandatoryTabbedItem;

            if (containerMandatoryTabbedItem != null)
            {
                optionalItems.AddRange(containerMandatoryTabbedItem.Items);
            }

            optionalItems.ForEach(x => x.ApplySettings(settingsUpdateService.Settings));

            // The login tab among the optional children is exposed as the fallback page.
            this.UnavailableItemRequestTabbedItem = optionalItems.FirstOrDefault(x => x is LoginTabbedViewModel);

            listItems.ForEach(x => x.ApplySettings(settingsUpdateService.Settings));
            this.MandatoryItems = listItems;
            // Items are filtered by `IsVisible` and compared and ordered by their position in
            // `optionalItems`. The last two lambdas attach and detach the visibility handler.
            this.OptionalItems.Set(optionalItems, x => x.IsVisible,
                (x, y) => optionalItems.IndexOf(x) == optionalItems.IndexOf(y),
                (x, y) => optionalItems.IndexOf(x) > optionalItems.IndexOf(y),
                adding => adding.OnVisibilityChanged += this.Item_OnVisibilityChanged,
                deleting => deleting.OnVisibilityChanged -= this.Item_OnVisibilityChanged
            );

            this.AppExitCommand = new Command(async parameter =>
                await this.AppExitCommandHandlerAsync(parameter).ConfigureAwait(false));

            settingsUpdateService.SettingsReceived += this.SettingsService_SettingsReceived;

            // Navigating to notifications or purchase history clears the selected tab; navigating
            // to the home tab shows the toolbar again.
            this.HandleNavigationCommand = new Command(x =>
            {
                if (x is NotificationsViewModel)
                {
                    SelectedItem = null;
                }
                if (x is BuysHistoryViewModel)
                {
                    SelectedItem = null;
                }
                if (x is HomeTabbedViewModel && !IsToolbarVisible)
                {
                    IsToolbarVisible = true;
                }
            });
        }

        public ICustomerProvider CustomerProvider { get; }

        public IEnumerable<ITabbedItem> MandatoryItems { get; }

        public CollectionViewSource<ITabbedItem> OptionalItems { get; } = new();

        public ITabbedItem SelectedItem
        {
            get => this._selectedItem;
            set
            {
                // Re-assigning the same item does nothing, so that tab's selection callbacks are
                // not fired twice.
                if (this._selectedItem == value)
                    return;

                // The old tab is told first, then the value changes, then the new tab is notified.
                // `OnSelectedAsync` is not awaited.
                this._selectedItem?.OnDeselected();
                this.SetProperty(ref this._selectedItem, value);
                this._selectedItem?.OnSelectedAsync();
            }
        }

        public HomeViewModel HomeViewModel
        {
            get => this._homeViewModel;
            set => this.SetProperty(ref this._homeViewModel, value);
        }

        public bool IsToolbarExtensionVisible
        {
            get => this._isToolbarExtensionVisible;
            set => this.SetProperty(ref this._isToolbarExtensionVisible, value);
        }

        public bool IsToolbarVisible
        {
            get => this._isToolbarVisible;
            set => this.SetProperty(ref this._isToolbarVisible, value);
        }

        /// <summary>
        /// Команда выхода из приложения.
        /// </summary>
        public ICommand AppExitCommand { get; }

        /// <summary>
        /// Получает <see cref="ViewModels.PushNotificationViewModel"/>, которая является помощником в работе с Push-уведомлениями.
        /// </summary>
        public PushNotificationViewModel PushNotificationViewModel { get; private set; }

        /// <summary>
        /// Получает или задает <see cref="ICommand"/> для переключения предыдущей выбранной страницы <see cref="ITabbedItem"/>.
        /// </summary>
        public ICommand SelectPreviouslySelectedItemCommand { get; set; }

        /// <summary>
        /// Получает <see cref="ViewModels.OneTimeCodeViewModel"/>, которая является помощником в работе с отображением одноразового кода.
        /// </summary>
        public OneTimeCodeViewModel OneTimeCodeViewModel { get; private set; }

        public ICommand HandleNavigationCommand { get; }

		/// <summary>
		/// Alтернативная страница в случае, когда запрашиваемая страница недоступна.
        /// </summary>
		public ITabbedItem UnavailableItemRequestTabbedItem { get; }

        /// <summary>
        /// Задает текущую отображаемую главу.
        /// </summary>
        /// <typeparam name="T">Тип <see cref="ITabbedItem"/>, которую требуется отобразить как главу.</typeparam>
        /// <param name="action">Действие, выполняемое над выбранной <see cref="ITabbedItem"/>.</param>
        public void SetChapter<T>(Action<T> action = null) where T : ITabbedItem
        {
            // Only mandatory items are searched; if none is of type T, nothing changes and the
            // action is not run.
            var item = this.MandatoryItems.OfType<T>().FirstOrDefault();

            if (item == null)
                return;

            // The toolbar is made visible before selecting, and the action runs after the
            // selection has changed.
            this.IsToolbarVisible = true;
            this.SelectedItem = item;
            action?.Invoke(item);
        }

        /// <summary>
        /// Отображает Push-оповещение.
        /// </summary>
        /// <param name="pushData">Данные для Push-уведомления.</param>
        public async Task ShowPushNotificationAsync((string title, long recordId) pushData)
        {
            await Task.Delay(1);
            await this.PushNotificationViewModel.SetPushAsync(pushData);
            // The command is assigned from outside and may be null, in which case nothing happens.
            this.SelectPreviouslySelectedItemCommand?.Execute(null);
        }

        /// <summary>
        /// Отображает основную карту клиента.
        /// </summary>
        /// <param name="mainCardNumber">Номер карты.</param>
        public async Task ShowMainCardAsync(string mainCardNumber)
        {
            await Task.Delay(1);
            // When the countdown ends, the code is renewed, as on the card tab.
            this.OneTimeCodeViewModel.CountDownIsExpired += async (sender, e) =>
                await ((OneTimeCodeViewModel)sender).DisplayBarcodeImageAsync(mainCardNumber).ConfigureAwait(false);
            await this.OneTimeCodeViewModel.DisplayBarcodeImageAsync(mainCardNumber).ConfigureAwait(false);
        }

        /// <summary>
        /// Сбрасывает состояние <see cref="ViewModels.MainViewModel"/>.
        /// </summary>
        public async Task ResetAsync()
        {
            await Task.Delay(1);

            this.PushNotificationViewModel = null;

            // The one-time code view model is reset before its reference is dropped.
            await this.OneTimeCodeViewModel.ResetAsync().ConfigureAwait(false);
            this.OneTimeCodeViewModel = null;
        }

        private void HomeViewModel_OnMainCardDisplayRequest(object sender, EventArgs e)
        {
            var cardItem = MandatoryItems.FirstOrDefault(x => x is MainCardTabbedViewModel);

            if (cardItem == null)
                return;

            // When the card tab is available it is selected through `SetChapter`. Otherwise the
            // login tab from the optional items is selected, if one exists.
            if (cardItem.IsAvailable)
            {
                SetChapter<MainCardTabbedViewModel>();
            }
            else
            {
                //main card is not available on unauthorized mode
                var loginItem = this.OptionalItems.Source.FirstOrDefault(x => x is LoginTabbedViewModel);

                if (loginItem == null)
                    return;

                IsToolbarVisible = true;
                SelectedItem = loginItem;
            }
        }

        /// <summary>
        /// Обрабатывает команду для выхода из приложения.
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual async Task AppExitCommandHandlerAsync(object parameter)
        {
            // First press: the task is not completed, so a toast is shown and the window opens. A
            // second press within three seconds finds it completed and exits.
            if (!this._applicationExitTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
            {
                // "\n" is passed as the format argument, inserting a line break into the toast
                // text.
                this._applicationService.ShowToast(string.Format(Resources.AppResources.PressBackButtonOnceMoreForExit, "\n"));
                await this.WaitForExitCommandAsync().ConfigureAwait(false);
            }
            else
            {
                this._applicationService?.ExitApplication();
            }
        }

        /// <summary>
        /// Устанавливает таймер для принятия решения о выходе из приложения.
        /// </summary>
        private async Task WaitForExitCommandAsync()
        {
            // Opens the exit window, then replaces the source after three seconds. Presses at 0 s
            // and 2 s exit; presses at 0 s and 4 s only show the toast twice.
            this._applicationExitTaskSource.TrySetResult(true);
            await Task.Delay(TimeSpan.FromSeconds(3));
            this._applicationExitTaskSource = new TaskCompletionSource<bool>();
        }

        private void SettingsService_SettingsReceived(object sender, SettingsUpdatedEventArgs e)
        {

            // Settings are pushed to mandatory and optional items alike before the authorization
            // check.
            this.MandatoryItems.ToList().ForEach(x => x.ApplySettings(e.Settings));
            this.OptionalItems.Source.ToList().ForEach(x => x.ApplySettings(e.Settings));

            // The handler stays attached while unauthorized or in demo mode. It detaches after the
            // first authorized, non-demo settings arrive.
            if (!e.Settings.IsAuthorized)
            {
                return;
            }

            if (AutofacSettings.IsDemo)
            {
                return;
            }

            this._settingsUpdateService.SettingsReceived -= this.SettingsService_SettingsReceived;
        }

        /// <summary>
        /// Any visibility change re-runs the optional-items filter so that the shown tabs follow
        /// `IsVisible`.
        /// </summary>
        private void Item_OnVisibilityChanged(object sender, EventArgs e) => this.OptionalItems.Filter(null);

        private void HomeViewModel_OnNavigation(object sender, EventArgs e)
        {
            // Any navigation requested by the home view model hides the toolbar extension.
            this.IsToolbarExtensionVisible = false;
        }
    }
}
