/*
 * Loads the customer's profile fields from the remote service and turns them into the list of
 * editable rows the profile screen shows, then sends edited values back. Loading fetches the field
 * definitions and sorts the AdministrativeArea and Locality choices. It withholds the SMS/email
 * subscription fields when they may not be edited, drops Password and the hidden name fields, and
 * adds the fixed action rows. Saving sends the edited fields that are valid and adds back any
 * withheld subscription values. While a save runs, _isDataUploadingTaskSource holds later edits
 * from re-enabling Save until the upload ends. Both load and save stop early when offline and use
 * interlocked flags to block a second run.
 */
using AutoMapper;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Infrastructure.Autofac;
using Loyalty.Mobile.Models;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class ProfileViewModel : CommonProfileViewModel
    {
        /// <summary>
        /// Replaced only when it is null or already completed, and completed with true at the end
        /// of every save. WaitForSavingCompletion awaits it, so edits made during an upload enable
        /// Save only after the upload ends.
        /// </summary>
        private TaskCompletionSource<bool> _isDataUploadingTaskSource;
        /// <summary>
        /// Each value change cancels the previous source's token and creates a new one, so an older
        /// pending WaitForSavingCompletion resolves false.
        /// </summary>
        private CancellationTokenSource _savingCancellationSource;
        private bool _canSaveCommandExecute;
        private ISettingsUpdateService _settingsUpdateService;
        private GiftsUpdateService _giftsUpdateService;
        private IStoreUpdateService _storeUpdateService;
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;

        /// <summary>
        /// A 0/1 flag swapped with Interlocked.Exchange so that only one save runs at a time; it is
        /// reset to 0 on every path that got past the check.
        /// </summary>
        private int _parallelBlocker;
        /// <summary>
        /// Holds the subscription DTOs removed from display, with their loaded values. It is only
        /// assigned when subscription editing is disabled, and save appends them to the upload
        /// unchanged.
        /// </summary>
        private List<PropertyDTO> _noChangingProperties;

        /// <summary>
        /// Stays false unless the constructor reads it for an authorized user; while false, the
        /// LastName and SecondName rows are removed on every load.
        /// </summary>
        private bool IsSecondNameAndLastNameVisible;

        public ICommand SaveCommand { get; }

        /// <summary>
        /// The setter also calls ChangeCanExecute so that controls bound to SaveCommand re-query
        /// it. Its default is false, so Save stays disabled until a valid edit enables it.
        /// </summary>
        public virtual bool CanSaveCommandExecute
        {
            get => _canSaveCommandExecute;
            private set
            {
                SetProperty(ref _canSaveCommandExecute, value);
                (SaveCommand as Command).ChangeCanExecute();
            }
        }

        public ProfileViewModel(
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IViewNavigation viewNavigation,
            IMapper mapper,
            ISettings settings,
            ISettingsUpdateService settingsUpdateService,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IStoreUpdateService storeUpdateService,
            GiftsUpdateService giftsUpdateService,
            ChooseDateViewModel chooseDateViewModel,
            ChooseEnumViewModel chooseEnumViewModel
            )
            : base(
                  customerProvider,
                  remoteDataService,
                  mapper,
                  settings,
                  settingsUpdateService,
                  viewNavigation,
                  loyaltyCredentialsProvider,
                  chooseDateViewModel,
                  chooseEnumViewModel
                  )
        {
            // The name visibility flag is read only for authorized users; otherwise it stays false
            // and the name fields are left out.
            if (settingsUpdateService.Settings.IsAuthorized == true)
            {
                IsSecondNameAndLastNameVisible = customerProvider.IsSecondNameAndLastNameVisible;
            }
            _settingsUpdateService = settingsUpdateService;
            _giftsUpdateService = giftsUpdateService;
            _storeUpdateService = storeUpdateService;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;

            CommandText = AppResources.Continue;

            // The handler is async void inside Command. The can-execute check reads
            // CanSaveCommandExecute on every query rather than a captured value.
            SaveCommand = new Command(
                 async (x) => await SaveCommandHandler(x).ConfigureAwait(false),
                 (parameter) => CanSaveCommandExecute);

            // IsLoading stays true until the first load finishes or finds the device offline.
            IsLoading = true;
        }

        /// <summary>
        /// Fetches only when Properties is empty, so later calls keep the rows already shown, along
        /// with any unsaved edits.
        /// </summary>
        public Task InitiallyUpdateAsync()
        {
            if(Properties.Any())
            {
                return Task.CompletedTask;
            }
            else
            {
                return CommandHandlerAsync(null);
            }
        }

        /// <summary>
        /// Hides both pickers and clears the selected date, so no open picker or stale date remains
        /// after the screen is left.
        /// </summary>
        public void OnDeselected()
        {
            ChooseDateViewModel.IsVisible = false;
            ChooseDateViewModel.SelectedDate = null;
            ChooseEnumViewModel.IsVisible = false;
        }

        /// <summary>
        /// When offline, it attaches the connectivity handler once, stores the local Command in
        /// _onConnectedDelayFunc, and shows the connection-lost splash in place of loading.
        /// </summary>
        protected override async Task CommandHandlerAsync(object parameter)
        {
            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                _onConnectedDelayFunc = Command;

                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);
                IsLoading = false;

                return;
            }

            await Command().ConfigureAwait(false);

            async Task Command()
            {
                // If another load already holds the flag, this call returns at once. The flag is
                // cleared after WithTryAsync returns, whether the load succeeded or reported an
                // error.
                if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0) { return; }

                SetIsLoading(true);
                IsSplashVisible = false;

                string token = await _loyaltyCredentialsProvider.GetTokenAsync();
                await CommonFuncExtentions.WithTryAsync(
                    () => _remoteDataService.GetProfileProperties(_loyaltyCredentialsProvider.Url, token, CustomerProvider.ApplicationId),
                    (IEnumerable<PropertyDTO> dtos) =>
                    {
                        // An existing List is used as is; any other sequence is copied once so
                        // that it can be indexed and edited.
                        List<PropertyDTO> dtoList = dtos as List<PropertyDTO> ?? dtos.ToList();

                        // Choices are sorted by Name only when there are any; for example, choices
                        // named "West", "East" become "East", "West". Locality below follows the
                        // same rule.
                        if (dtoList.Any(x=>x.Id=="AdministrativeArea"))
                        {
                            var adminAreaDto = dtoList.FirstOrDefault(x => x.Id.Equals("AdministrativeArea"));
                            int index = dtoList.IndexOf(adminAreaDto);
                            if (adminAreaDto.Values != null && adminAreaDto.Values.Count != 0)
                            {
                                adminAreaDto.Values = adminAreaDto.Values.OrderBy(item => item.Name).ToList();
                                dtoList[index] = adminAreaDto;
                            }
                        }

                        if (dtoList.Any(x => x.Id == "Locality"))
                        {
                            var localityDto = dtoList.FirstOrDefault(x => x.Id.Equals("Locality"));
                            int index = dtoList.IndexOf(localityDto);
                            if (localityDto.Values != null && localityDto.Values.Count != 0)
                            {
                                localityDto.Values = localityDto.Values.OrderBy(item => item.Name).ToList();
                                dtoList[index] = localityDto;
                            }
                        }

                        // With subscription editing off, the two subscription DTOs move to
                        // _noChangingProperties and are not shown as rows.
                        if (!CustomerProvider.IsProfileSmsAndEmailSubscriptionEnabled)
                        {
                            _noChangingProperties = dtoList.Where(x => x.Id.Equals("IsSMSSubscribed") || x.Id.Equals("IsEMAILSubscribed")).ToList();
                            _noChangingProperties.ForEach(x => dtoList.Remove(x));
                        }

                        // Password is never shown as a field; the ChangePasswordPropertyViewModel
                        // row added below stands in for it.
                        dtoList = dtoList.Where(x => x.Id != "Password").ToList();

                        List<PropertyViewModel> properties = _mapper.Map<IEnumerable<PropertyViewModel>>(dtoList).ToList();

                        PropertyViewModel adminAreaVM = properties.FirstOrDefault(x => x.Id.Equals("AdministrativeArea"));
                        PropertyViewModel cityVM = properties.FirstOrDefault(x => x.Id.Equals("Locality"));
                        // The city row is linked only when the mapper produced these two view
                        // model types. InitMainProperty ties the city to the area, and
                        // OnResultReceived lets OnLocalitiesReceived add or remove the city row
                        // later.
                        if (adminAreaVM is EnumPropertyViewModel enumAdminAreaVM)
                        {
                            if (cityVM is LocalityUpdateableEnumPropertyViewModel cityEnumVM)
                            {
                                cityEnumVM.InitMainProperty(enumAdminAreaVM);

                                cityEnumVM.OnResultReceived += OnLocalitiesReceived;

                                // The city row is left out when no area is chosen or either list
                                // of choices is empty. It stays subscribed, so
                                // OnLocalitiesReceived can insert it later.
                                if (enumAdminAreaVM.EnumValue == null
                                    || enumAdminAreaVM.Values == null
                                    || !enumAdminAreaVM.Values.Any()
                                    || cityEnumVM.Values == null
                                    || !cityEnumVM.Values.Any())
                                {
                                    properties.Remove(cityEnumVM);
                                }
                            }
                        }

                        // Hidden name fields are left out; one the server did not send has nothing to remove.
                        if(!IsSecondNameAndLastNameVisible)
                        {
                            properties.RemoveAll(x => x.Id.Equals("LastName"));
                            properties.RemoveAll(x => x.Id.Equals("SecondName"));
                        }

                        // The action rows always come after the data rows; the delete-account row
                        // is added only when AutofacSettings.IsDemo is true.
                        properties.Add(new ChangePasswordPropertyViewModel(_viewNavigation));
                        properties.Add(new SettingsPropertyViewModel(_viewNavigation));
                        if(AutofacSettings.IsDemo)
                        {
                            properties.Add(new DeleteAccountPropertyViewModel(_viewNavigation, _settingsUpdateService));
                        }

                        InitProperties(properties);
                    },
                    (ex) =>
                    {
                        // A LoyaltyException shows its own message in lower case; any other error
                        // shows the generic retry text.
                        string desc = AppResources.RetryOrChangeCondition;
                        if (ex is LoyaltyException loyaltyEx)
                        {
                            desc = loyaltyEx.Message.ToLowerInvariant();
                        }
                        SetSplash(AppResources.DataReceiveError, desc);
                    });

                Interlocked.Exchange(ref _concurrentBlocker, 0);
                SetIsLoading(false);
            }
        }

        /// <summary>
        /// Keeps the city row in step with the locality list for the chosen area. An empty or null
        /// list removes the row; otherwise a missing row is inserted right after
        /// AdministrativeArea. For example, with rows [FirstName, AdministrativeArea, Phone],
        /// AdministrativeArea is at index 1, so the city goes to index 2. Nothing is inserted if
        /// the area row is absent.
        /// </summary>
        private void OnLocalitiesReceived(object sender, LocalitiesReceivedEventArgs e)
        {
            if (!(sender is PropertyViewModel localContainer))
            {
                return;
            }

            if (e.Localities == null || !e.Localities.Any())
            {
                Properties.Remove(localContainer);
                return;
            }

            if (Properties.Contains(localContainer))
            {
                return;
            }

            var adminContainer = Properties.FirstOrDefault(x => x.Id.Equals("AdministrativeArea"));
            if (adminContainer == null)
            {
                return;
            }

            int adminIndex = Properties.IndexOf(adminContainer);

            Properties.Insert(adminIndex + 1, localContainer);
        }

        /// <summary>
        /// Hides the keyboard and waits 100 ms before reading Properties, then returns early when
        /// there are no rows.
        /// </summary>
        protected virtual async Task SaveCommandHandler(object parameter)
        {
            _deviceService.HideSoftInput();
            await Task.Delay(100);

            if (!Properties.Any())
            {
                return;
            }

            // Offline handling works as in loading, except that it shows an alert rather than the
            // splash. It stores the local SaveCommand, which inside this method shadows the
            // property of the same name.
            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                _onConnectedDelayFunc = SaveCommand;

                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                return;
            }

            await SaveCommand().ConfigureAwait(false);

            async Task SaveCommand()
            {
                // A save already in progress keeps the flag at 1, so a second tap only shows the
                // still-uploading warning.
                if (Interlocked.Exchange(ref _parallelBlocker, 1) != 0)
                {
                    _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.DataIsStillUploading, AppResources.Ok);
                    return;
                }

                // Only rows the user edited are considered, and only the valid ones among them are
                // uploaded. With none to upload, the flag is released and loading is not touched.
                var corrected = Properties.Where(x => x.IsCorrectedByUser).ToList();
                var uploadings = corrected.Where(x => x.IsValid).ToList();
                if (!uploadings.Any())
                {
                    Interlocked.Exchange(ref _parallelBlocker, 0);
                    return;
                }

                SetIsLoading(true);
                if (_isDataUploadingTaskSource == null || _isDataUploadingTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
                {
                    _isDataUploadingTaskSource = new TaskCompletionSource<bool>();
                }
                // Save stays disabled during the upload; the error callback enables it again, and
                // so does a later valid edit through PropertyValueChanged.
                CanSaveCommandExecute = false;

                List<UploadingPropertyDTO> dtoList = _mapper.Map<IEnumerable<UploadingPropertyDTO>>(uploadings).ToList();

                // The withheld subscription fields are sent with the values they were loaded with.
                if (!CustomerProvider.IsProfileSmsAndEmailSubscriptionEnabled && _noChangingProperties != null && _noChangingProperties.Any())
                {
                    _noChangingProperties.ForEach(x => dtoList.Add(new UploadingPropertyDTO
                    {
                        Id = x.Id,
                        Value = x.Value
                    }));
                }

                string token = await _loyaltyCredentialsProvider.GetTokenAsync();
                await CommonFuncExtentions.WithTryAsync(
                    () => _remoteDataService.SaveProfileProperties(dtoList, _loyaltyCredentialsProvider.Url, token, CustomerProvider.ApplicationId),
                    () =>
                    {
                        // On success, every edited row gets ApplyAssignedValue. Only when
                        // AdministrativeArea was among the uploaded fields are gifts and stores
                        // refreshed; neither call is awaited.
                        corrected.ForEach(x => x.ApplyAssignedValue());

                        if (uploadings.FirstOrDefault(x => x.Id.Equals("AdministrativeArea")) == null)
                        {
                            return;
                        }
                        _giftsUpdateService.UpdateRemotelyAsync().SuppressWarning();
                        _storeUpdateService.GetByUserLocationAsync();
                    },
                    (ex) =>
                    {
                        // Save is enabled again on any failure; a user cancellation ends quietly,
                        // without an alert.
                        CanSaveCommandExecute = true;
                        if(ex is OperationCanceledByUserException)
                        {
                            return;
                        }
                        string desc = AppResources.RetryOrChangeCondition;
                        if (ex is LoyaltyException loyaltyEx)
                        {
                            desc = loyaltyEx.Message.ToLowerInvariant();
                        }
                        _viewNavigation.DisplayAlert(AppResources.DataSendError, desc, AppResources.Ok);
                    });

                // The task is completed even after a failure, so waiters in
                // WaitForSavingCompletion are released; TrySetResult does not throw if the task
                // was already set.
                _isDataUploadingTaskSource.TrySetResult(true);
                SetIsLoading(false);

                Interlocked.Exchange(ref _parallelBlocker, 0);
            }
        }

        /// <summary>
        /// Detaches PropertyValueChanged from every current row and attaches it to each added row.
        /// Afterwards only the rows in added are subscribed, each exactly once.
        /// </summary>
        protected override void AddProperties(IEnumerable<PropertyViewModel> properties)
        {
            List<PropertyViewModel> added = properties as List<PropertyViewModel> ?? properties.ToList();

            if (Properties.Any())
            {
                Properties.ForEach(x => x.ValueChanged -= PropertyValueChanged);
            }

            base.AddProperties(added);

            added.ForEach(x => x.ValueChanged += PropertyValueChanged);
        }

        /// <summary>
        /// Any edited row that fails validation disables Save at once. Otherwise Save is enabled
        /// after any pending upload ends. For example, an invalid edited email disables Save;
        /// correcting it enables Save straight away if no save is running.
        /// </summary>
        private async void PropertyValueChanged(object sender, EventArgs args)
        {
            if(Properties.Where(x=>x.IsCorrectedByUser)
                .Where(x=>!x.IsValid)
                .Any())
            {
                CanSaveCommandExecute = false;
                return;
            }

            _savingCancellationSource?.Cancel();
            if (_savingCancellationSource == null || _savingCancellationSource.IsCancellationRequested)
            {
                _savingCancellationSource = new CancellationTokenSource();
            }

            CanSaveCommandExecute = await WaitForSavingCompletion(_savingCancellationSource.Token);
        }

        /// <summary>
        /// Returns false if the token is already cancelled and true if no upload is pending.
        /// Otherwise it awaits the upload and returns true only if the token was not cancelled in
        /// the meantime.
        /// </summary>
        private async Task<bool> WaitForSavingCompletion(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return false;
            }

            if (_isDataUploadingTaskSource == null || _isDataUploadingTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
            {
                return true;
            }

            return (await _isDataUploadingTaskSource.Task) && !token.IsCancellationRequested;
        }
    }
}
