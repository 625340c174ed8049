/*
 * Backs a feedback form where the user picks a reason and a store, types a message, attaches
 * photos and may ask for a callback, then uploads it all through IRemoteDataService. Attached
 * photos are copied into the app cache directory and tracked as AttachedImageViewModel entries.
 * When sending, they are read back and limited in size. Their cache files are deleted on removal,
 * after a successful send and in ResetAsync. InitiallyUpdateAsync should run first, since it
 * refreshes settings and sets SelectedReason, which the send path reads. Settings drive the
 * description, the attachment count and size limits, and the support phone number.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.Exceptions;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class FeedbackViewModel : BindableBaseViewModel
    {
        private readonly IViewNavigation _viewNavigation;
        private readonly IRemoteDataService _remoteDataService;
        private readonly ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        private readonly FeedbackResonUpdateService _feedbackResonUpdateService;
        private readonly IImageSizeService _imageSizeService;
        /// <summary>
        /// Its token goes only to the store picker's initial update in InitiallyUpdateAsync.
        /// </summary>
        private readonly CancellationTokenSource _automaticGeoLocationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Send guard: 0 when idle and 1 while an upload runs. It is swapped with Interlocked, so a
        /// second tap during an upload returns at once.
        /// </summary>
        protected int _concurrentBlocker = default;
        private readonly IMediaPicker _mediaPicker;
        protected readonly ISettingsUpdateService _settingsUpdateService;
        /// <summary>
        /// Captured once at construction and checked at the start of each send.
        /// </summary>
        private Plugin.Connectivity.Abstractions.IConnectivity _connectivity = CrossConnectivity.Current;
        private IEnumerable<FeedbackReasonViewModel> _reasons;
        private FeedbackReasonViewModel _selectedReason;
        private string _reasonContent;
        private StoreInfoViewModel _selectedStoreInfoViewModel;
        private bool _sendFeedbackCommandCanExecute;
        private bool _canAddPhoto;
        private bool _isLoading;
        private bool _areReasonsLoading;

        public Providers.ICustomerProvider CustomerProvider { get; }
        public string Title { get; }
        public string Description { get; }
        public string SupportPhoneNumber { get; }
        public IEnumerable<FeedbackReasonViewModel> Reasons
        {
            get => _reasons;
            set => SetProperty(ref _reasons, value);
        }
        public FeedbackReasonViewModel SelectedReason
        {
            get => _selectedReason;
            set => SetProperty(ref _selectedReason, value);
        }
        public string ReasonContent
        {
            get => _reasonContent;
            set
            {
                // Every edit re-evaluates whether sending is allowed, so the send button follows
                // the text.
                SetProperty(ref _reasonContent, value);

                CheckSendFeedbackCommandCanExecute();
            }
        }
        public StoreInfoViewModel SelectedStoreInfoViewModel
        {
            get => _selectedStoreInfoViewModel;
            set => SetProperty(ref _selectedStoreInfoViewModel, value);
        }
        public ObservableCollection<AttachedImageViewModel> Attachments { get; }
        public bool ShouldCallbackUser { get; set; }
        public bool SendFeedbackCommandCanExecute
        {
            get => _sendFeedbackCommandCanExecute;
            set
            {
                // ChangeCanExecute makes bound controls query canExecute again, and canExecute
                // reads this property. The type check skips the call while the command is not yet
                // assigned.
                SetProperty(ref _sendFeedbackCommandCanExecute, value);

                if (SendFeedbackCommand is Command command)
                    command.ChangeCanExecute();
            }
        }
        public bool CanAddPhoto
        {
            get => _canAddPhoto;
            set => SetProperty(ref _canAddPhoto, value);
        }
        public virtual bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }
        public virtual bool IsCameraSupported { get; }
        public string MaxPhotoCountCaption { get; }
        public ICommand DeleteImageCommand { get; }
        public ICommand SendFeedbackCommand { get; }
        public ICommand SetReasonCommand { get; }
        public ICommand CallSupportCommand { get; }
        public ICommand CapturePhotoCommand { get; }
        public ICommand PickPhotoCommand { get; }
        public StorePickerViewModel StorePickerViewModel { get; }
        public virtual bool AreReasonsLoading
        {
            get => _areReasonsLoading;

            set => SetProperty(ref _areReasonsLoading, value);
        }

        public FeedbackViewModel(ISettingsUpdateService settingsUpdateService,
                                 ICustomerProvider customerProvider,
                                 IViewNavigation viewNavigation,
                                 IRemoteDataService remoteDataService,
                                 ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
                                 IImageSizeService imageSizeService,
                                 IMediaPicker mediaPicker,
                                 FeedbackResonUpdateService feedbackResonUpdateService,
                                 StorePickerViewModel storePickerViewModel)
        {
            _viewNavigation = viewNavigation;
            _remoteDataService = remoteDataService;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            _feedbackResonUpdateService = feedbackResonUpdateService;
            _imageSizeService = imageSizeService;
            _mediaPicker = mediaPicker;
            _settingsUpdateService = settingsUpdateService;
            CustomerProvider = customerProvider;

            Title = AppResources.Appeal;
            // A configured FeedbackDescription wins. Otherwise the phone number decides: null,
            // empty or whitespace-only (for example "  ") gives the write-only text, and any other
            // number gives the call-and-write text.
            Description = _settingsUpdateService.Settings.FeedbackDescription ??
                (string.IsNullOrEmpty(_settingsUpdateService.Settings.SupportPhoneNumber?.Trim()) ? AppResources.FeedbackWriteDescription :
                                                                                                   AppResources.FeedbackCallAndWriteDescription);
           
            // Placeholder that sets only Address. It stays selected, and its Id is what gets sent,
            // until the store picker raises OnSelected.
            SelectedStoreInfoViewModel = new StoreInfoViewModel { Address = AppResources.PointTheStoreCaption };

             
            // Fills the "attachmentsCount" token with the configured limit; with a limit of 3, the
            // caption shows 3 where the token was.
            MaxPhotoCountCaption = AppResources.AttachmentsCountLimitDescription.Replace("attachmentsCount", _settingsUpdateService.Settings.FeedbackAttachmentsCount.ToString());
            SupportPhoneNumber = _settingsUpdateService.Settings.SupportPhoneNumber;

            // Reads the phone number from Settings when tapped, not from the SupportPhoneNumber
            // value captured above.
            CallSupportCommand = new Command(
                execute: () => Launcher.OpenAsync("tel:" + _settingsUpdateService.Settings.SupportPhoneNumber));

            SetReasonCommand = new Command(execute: SetReasonCommandHandler);

            // canExecute only mirrors SendFeedbackCommandCanExecute, which ReasonContent changes
            // keep up to date.
            SendFeedbackCommand = new Command(execute: async x => await SendFeedbackCommandHandlerAsync(x).ConfigureAwait(continueOnCapturedContext: false),
                                              canExecute: _ => SendFeedbackCommandCanExecute);

            Attachments = new ObservableCollection<AttachedImageViewModel>();

            DeleteImageCommand = new Command(DeleteImageCommandHandler);
            CapturePhotoCommand = new Command(execute: async x => await CapturePhotoCommandHandlerAsync(x));
            PickPhotoCommand = new Command(execute: async x => await PickPhotoCommandHandlerAsync(x));

            // Starts enabled; SetAttachmentsButtonEnabled recomputes it each time attachments
            // change.
            CanAddPhoto = true;

            IsCameraSupported = _mediaPicker.IsCaptureSupported;

            StorePickerViewModel = storePickerViewModel;
            // Store selections replace SelectedStoreInfoViewModel until ResetAsync detaches this
            // handler.
            StorePickerViewModel.OnSelected += StorePickerViewModel_OnSelected;
        }

        private async Task SendFeedbackCommandHandlerAsync(object b)
        {
            // Runs before the guard is taken, so an offline tap only shows the alert and never
            // holds the lock.
            if (!_connectivity.IsConnected)
            {
                await _viewNavigation.DisplayAlertAsync(AppResources.FeedbackFailSentHeaderMessage,
                                                 AppResources.CheckConnectionAndRetryMessage,
                                                 null,
                                                 AppResources.Ok);
                return;
            }

            // Exchange returns the old value, so only the caller that finds 0 goes on; the finally
            // block resets it.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
                return;
            SetIsLoading(true);
            try
            {
                // Per-attachment size limit: the kilobyte setting multiplied by Constants.cKByte.
                var maxBytesCount = _settingsUpdateService.Settings.FeedbackAttachmentKBytesCount * Constants.cKByte;
                // Each attachment is read and size-limited on its own Task.Run, in parallel.
                // Entries whose cache file no longer exists are left out, such as one whose
                // scaling failed in AddImageAsync. If any task throws, WhenAll rethrows before the
                // upload, and the finally block still releases the guard.
                var tasks = Attachments
                    .Where(x => File.Exists(x.Path))
                    .Select(x => Task.Run(async () =>
                                          {
                                              using Stream cacheImageStream = File.OpenRead(x.Path);
                                              using Stream byteRestrictedStream = await _imageSizeService.GetByteLengthRestrictedImageAsync(cacheImageStream, maxBytesCount);
                                              using var memoryStream = new MemoryStream();
                                              await byteRestrictedStream.CopyToAsync(memoryStream);
                                              var resultData = memoryStream.ToArray();
                                            
                                              // Only the file name is sent, without the cache
                                              // directory.
                                              return (filename: Path.GetFileName(x.Path), binaryData: resultData);
                                          })).ToList();
                await Task.WhenAll(tasks);
                // Result does not block here, because WhenAll has already completed every task.
                // Order follows Attachments.
                var loadedAttachments = tasks.Select(x => x.Result).ToList();

                var feedback = new FeedbackDTO
                {
                    ReasonType = SelectedReason.Index,
                    Content = ReasonContent,
                    StoreID = SelectedStoreInfoViewModel?.Id,
                    CallbackRequest = ShouldCallbackUser,
                    Attachments = loadedAttachments.Select(x => new FeedbackAttachmentDTO
                    {
                        Filename = x.filename,
                        BinaryData = x.binaryData
                    })
                };

                // The token is fetched before the call; the Url is passed alongside it.
                string token = await _loyaltyCredentialsProvider.GetTokenAsync();
                // WithTryAsync gets the upload, then a success handler, then a handler that
                // receives the exception x.
                await CommonFuncExtentions.WithTryAsync(() => _remoteDataService.UploadFeedbackAsync(_loyaltyCredentialsProvider.Url,
                                                                                        token,
                                                                                        CustomerProvider.ApplicationId,
                                                                                        feedback,
                                                                                        CancellationToken.None),
                                   async () =>
                                   {
                                       string content = AppResources.FeedbackSuccessSentMessage;

                                       if (ShouldCallbackUser)
                                           content = content + ". " + AppResources.FeedbackCallbackMessage;

                                       // Iterates over a copy because items are removed from
                                       // Attachments inside the loop. The cache file of each item
                                       // is deleted as well.
                                       Attachments.ToList().ForEach(x =>
                                       {
                                           _ = Attachments.Remove(x);
                                           File.Delete(x.Path);
                                       });

                                       // The app goes to the home tabs first, and then the
                                       // confirmation alert is shown.
                                       _viewNavigation.Navigate<HomeTabbedViewModel>();

                                       await _viewNavigation.DisplayAlertAsync(title: AppResources.FeedbackSentTitle,
                                                                        message: content,
                                                                        accept: null,
                                                                        cancel: AppResources.Ok)
                                                     .ConfigureAwait(continueOnCapturedContext: false);
                                   },
                                   async x =>
                                   {
                                       string content;

                                       // A LoyaltyException puts its lower-cased message in
                                       // parentheses between the header and the description. Any
                                       // other exception gets the header and description only.
                                       if (x is LoyaltyException loyaltyException)
                                           content = AppResources.FeedbackFailSentHeaderMessage + " (" + loyaltyException.Message.ToLowerInvariant() + "). " + AppResources.FeedbackFailSentDescriptionMessage;
                                       else
                                           content = AppResources.FeedbackFailSentHeaderMessage + ". " + AppResources.FeedbackFailSentDescriptionMessage;

                                       await _viewNavigation.DisplayAlertAsync(title: AppResources.FeedbackSentTitle,
                                                                        message: content,
                                                                        accept: null,
                                                                        cancel: AppResources.Ok)
                                                     .ConfigureAwait(continueOnCapturedContext: false);
                                   });

            }
            finally
            {
                // Runs on every exit from the try, including an exception while reading
                // attachments, so the button and spinner always recover.
                Interlocked.Exchange(ref _concurrentBlocker, 0);
                SetIsLoading(false);
            }
        }

        private void CheckSendFeedbackCommandCanExecute() =>
            SendFeedbackCommandCanExecute = !string.IsNullOrEmpty(_reasonContent);
        private void DeleteImageCommandHandler(object parameter)
        {
            // Only AttachedImageViewModel parameters are handled. Removing the entry, deleting its
            // cache file and recomputing CanAddPhoto keep the count and the disk in step.
            if (!(parameter is AttachedImageViewModel imageViewModel))
                return;

            _ = Attachments.Remove(imageViewModel);
            File.Delete(imageViewModel.Path);
            SetAttachmentsButtonEnabled();
        }

        private async Task CapturePhotoCommandHandlerAsync(object parameter)
        {
            // The parameter must be a double, which is truncated to int and used as the preview
            // height; for example, 120.7 becomes 120. Anything else does nothing.
            if (!(parameter is double v))
                return;

            try
            {
                // A null result means no photo was returned, so nothing is added. Any exception
                // from the picker or from adding is swallowed by the empty catch.
                var file = await _mediaPicker.CapturePhotoAsync(null);
                if (file is null) return;

                await AddImageAsync(fileResult: file, height: (int)v).ConfigureAwait(false);
            }
            catch { }
        }

        private async Task PickPhotoCommandHandlerAsync(object parameter)
        {
            // Same contract as CapturePhotoCommandHandlerAsync, but picks an existing photo from
            // the gallery.
            if (!(parameter is double v))
                return;

            try
            {
                var file = await _mediaPicker.PickPhotoAsync(null);
                if (file is null) return;

                await AddImageAsync(fileResult: file, height: (int)v).ConfigureAwait(false);

            }
            catch { }
        }

        private async Task AddImageAsync(FileResult fileResult, int height)
        {
            // The cache path is built from the picked file's name alone.
            string cacheFilePath = Path.Combine(FileSystem.CacheDirectory, fileResult.FileName);

            // Duplicates are judged by cache path, so a second file with the same name is ignored,
            // even if it is a different photo.
            if (Attachments.Any(x => x.Path == cacheFilePath))
                return;
            var addingImage = new AttachedImageViewModel { Path = cacheFilePath };
            // The entry is added before the copy, so the count and CanAddPhoto update at once.
            // SetAttachmentsButtonEnabled runs again at the end.
            Attachments.Add(addingImage);
            SetAttachmentsButtonEnabled();

            using Stream fileResultStream = await fileResult.OpenReadAsync();
            using Stream cacheStream = File.OpenWrite(cacheFilePath);
            // The full original is copied into the cache; this copy is what sending reads later.
            await fileResultStream.CopyToAsync(cacheStream);
            cacheStream.Flush();
            cacheStream.Dispose();

            Stream cachedImageStream = File.OpenRead(cacheFilePath);
            try
            {
                // Only the preview is scaled to the requested height. The cached original stays as
                // copied.
                Stream scaledImageStream = await _imageSizeService.GetScaledImageAsync(cachedImageStream, height);

                addingImage.Source = ImageSource.FromStream(() => scaledImageStream);
            }
            catch
            {
                // On scaling failure the cache file is removed and the user is alerted. The entry
                // stays in Attachments, and sending skips it because its file no longer exists.
                try
                {
                    File.Delete(cacheFilePath);
                }
                catch { }
                _viewNavigation.DisplayAlert(AppResources.ImageAdding,
                                              AppResources.ImageAddingFailedDescription,
                                              AppResources.Ok);
            }

            SetAttachmentsButtonEnabled();
        }

        private void SetAttachmentsButtonEnabled() =>
            CanAddPhoto = Attachments.Count < _settingsUpdateService.Settings.FeedbackAttachmentsCount;

        /// <summary>
        /// Virtual so a subclass can change how loading is shown around a send.
        /// </summary>
        protected virtual void SetIsLoading(bool loading) =>
            IsLoading = loading;

        private void SetReasonCommandHandler(object parameter)
        {
            if (!(parameter is FeedbackReasonViewModel r))
                return;

            SelectedReason = r;
        }

        private void StorePickerViewModel_OnSelected(object sender, StoreSelectedArgs e) =>
            SelectedStoreInfoViewModel = e.Selected;

        public async Task InitiallyUpdateAsync()
        {
            // Settings are refreshed first, so later reads of Settings see current values.
            await _settingsUpdateService.UpdateAsync();

            // Started without awaiting; the store list loads in the background.
            this.StorePickerViewModel.InitiallyUpdateAsync(_automaticGeoLocationTokenSource.Token).SuppressWarning();

            // Stored reasons are used if there are any. Only an empty local set triggers a remote
            // update, with AreReasonsLoading raised while it runs.
            var reasons = await _feedbackResonUpdateService.GetReasonsLocally();
            if (!reasons.Any())
            {
                AreReasonsLoading = true;
                reasons = await _feedbackResonUpdateService.UpdateReasons();
                AreReasonsLoading = false;
            }

            Reasons = reasons;
            // First throws on an empty sequence, so the reason list must be non-empty at this
            // point.
            SelectedReason = Reasons.First();
        }

        public Task ResetAsync()
        {
            // Detaches the handler added in the constructor, so later store selections no longer
            // change SelectedStoreInfoViewModel.
            StorePickerViewModel.OnSelected -= StorePickerViewModel_OnSelected;
            // Removes each attachment and deletes its cache file, iterating over a copy because
            // Attachments is changed inside the loop.
            Attachments.ToList().ForEach(x =>
            {
                _ = Attachments.Remove(x);
                File.Delete(x.Path);
            });

            // All the work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
