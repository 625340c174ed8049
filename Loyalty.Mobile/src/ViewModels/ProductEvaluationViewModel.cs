/*
 * Lets the user rate one cheque line and send the rating. The Evaluation setter writes the value
 * into the line's Rating, shows the low-rating reason area for values 1 to 3, and enables sending
 * only when the value differs from _appliedEvaluation, the last rating confirmed as uploaded.
 * Sending raises OnProductEvaluationRequest with a TaskCompletionSource that the subscriber
 * settles; a result of true makes the sent rating the applied one. Hiding the evaluator puts the
 * applied rating back into the line, discarding any unsent change.
 */
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Buys;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class ProductEvaluationViewModel : BindableBaseViewModel
    {
        /// <summary>
        /// True only while ChequeLineViewModel loads its rating into Evaluation, so that the load
        /// does not write back into the line.
        /// </summary>
        private bool _productInitialization;
        /// <summary>
        /// The rating last loaded from the line or confirmed by a successful upload; it is 0 when
        /// the line has no Rating.
        /// </summary>
        private byte _appliedEvaluation;
        private ChequeLineViewModel _chequeLineViewModel;
        private System.Collections.Generic.IEnumerable<LowEvaluationReasonViewModel> _lowEvaluationReasons;
        private LowEvaluationReasonViewModel _selectedLowEvaluationReason;
        private bool _isLowEvaluationReasonPickerVisible;
        public bool _sendProductEvaluationCommandCanExecute;
        private bool _isLowEvaluationReasonExpanderVisible;
        private byte _evaluation;
        private bool _isProductEvaluatorVisible;
        private IDeviceService _deviceService = DependencyService.Get<IDeviceService>();

        public event EventHandler<ProductEvaluationArgs> OnProductEvaluationRequest;

        public ProductEvaluationViewModel() : base()
        { 
            Title = Resources.AppResources.ProductEvaluation;
            LowEvaluationReasonCaption = Resources.AppResources.LowEvaluationReason;
            CommentCaption = Resources.AppResources.Comment;
            CommentPlaceholder = Resources.AppResources.TypeYourCommentHere;
            SentProductEvaluationButtonCaption = Resources.AppResources.SentProductEvaluationButtonCaption;
            ChooseReasonButtonCaption = Resources.AppResources.Choose;
            ReasonPickerTitle = Resources.AppResources.ReasonPickerTitle;

            ChooseReasonCommand = new Command(x => IsLowEvaluationReasonPickerVisible = true);
            // Hides the picker first, so it closes even when the parameter is not a reason; in
            // that case the previous selection is kept.
            ApproveReasonCommand = new Command(x => 
            {
                IsLowEvaluationReasonPickerVisible = false;

                if (!(x is LowEvaluationReasonViewModel reason))
                {
                    return;
                }

                SelectedLowEvaluationReason = reason;
            });
            SendProductEvaluationCommand = new Command(async x => { await SendProductEvaluationCommandHandlerAsync(x).ConfigureAwait(false); },
                x => SendProductEvaluationCommandCanExecute);
        }

        public ChequeLineViewModel ChequeLineViewModel 
        { 
            get => _chequeLineViewModel;
            // Example: a line rated 4 sets both _appliedEvaluation and Evaluation to 4, so the
            // send command ends disabled; a line without a Rating gives 0 for both.
            set 
            { 
                SetProperty(ref _chequeLineViewModel, value);
                _productInitialization = true;
                _appliedEvaluation = _chequeLineViewModel.Rating?.Evaluation ?? 0;
                Evaluation = _chequeLineViewModel.Rating?.Evaluation ?? 0;
                _productInitialization = false;
            }
        }
        public System.Collections.Generic.IEnumerable<LowEvaluationReasonViewModel> LowEvaluationReasons
        {
            get => _lowEvaluationReasons;
            set
            {
                SetProperty(ref _lowEvaluationReasons, value);
                // The first reason becomes the default selection; an empty sequence leaves the
                // selection null.
                SelectedLowEvaluationReason = _lowEvaluationReasons.FirstOrDefault();
            }
        }
        public LowEvaluationReasonViewModel SelectedLowEvaluationReason
        {
            get => _selectedLowEvaluationReason;
            set => SetProperty(ref _selectedLowEvaluationReason, value);
        }
        public bool IsLowEvaluationReasonPickerVisible
        {
            get => _isLowEvaluationReasonPickerVisible;
            set => SetProperty(ref _isLowEvaluationReasonPickerVisible, value);
        }
        public ICommand ChooseReasonCommand { get; }
        public ICommand ApproveReasonCommand { get; }
        public ICommand SendProductEvaluationCommand { get; }
        public bool SendProductEvaluationCommandCanExecute
        {
            get => _sendProductEvaluationCommandCanExecute;
            set
            {
                SetProperty(ref _sendProductEvaluationCommandCanExecute, value);
                (SendProductEvaluationCommand as Command)?.ChangeCanExecute();
            }
        }
        public string Title { get; }
        public string LowEvaluationReasonCaption { get; }
        public string CommentCaption { get; }
        public string CommentPlaceholder { get; }
        public string Comment { get; set; }
        public string SentProductEvaluationButtonCaption { get; }
        public bool IsLowEvaluationReasonExpanderVisible
        {
            get => _isLowEvaluationReasonExpanderVisible; 
            set => SetProperty(ref _isLowEvaluationReasonExpanderVisible, value);
        }
        public byte Evaluation 
        { 
            get => _evaluation;
            // Example with an applied rating of 4: choosing 2 shows the reason expander and
            // enables sending, choosing 4 again disables sending, and 0 hides the expander.
            set
            {
                SetProperty(ref _evaluation, value);
                if (!_productInitialization)
                {
                    _chequeLineViewModel.Rating.Evaluation = _evaluation;
                }

                IsLowEvaluationReasonExpanderVisible = _evaluation > 0 && _evaluation <= 3;

                SendProductEvaluationCommandCanExecute = _appliedEvaluation != _evaluation;
            } 
        }
        public string ChooseReasonButtonCaption { get; }
        public string ReasonPickerTitle { get; }
        public virtual bool IsProductEvaluatorVisible
        {
            get => _isProductEvaluatorVisible;
            // Showing the evaluator changes nothing else. Hiding it closes the keyboard and
            // restores the line's rating to the applied value directly, without going through
            // Evaluation, so _evaluation and the send flag keep the last chosen values.
            set
            {
                SetProperty(ref _isProductEvaluatorVisible, value);
                if (value)
                {
                    return;
                }

                HideSoftInputAsync();

                _chequeLineViewModel.Rating.Evaluation = _appliedEvaluation;
            }
        }

        /// <summary>
        /// The await ends only when a subscriber sets a result on UploadResultTaskSource. With
        /// true, the sent rating becomes the applied one, so closing the evaluator afterwards keeps
        /// it. The reason index is sent whatever the rating, ratings above 3 included.
        /// </summary>
        private async Task SendProductEvaluationCommandHandlerAsync(object b)
        {
            var completion = new TaskCompletionSource<bool>();
            var uploadProductEvaluation = new ProductEvaluationArgs()
            {
                ChequeId = _chequeLineViewModel.ChequeId,
                ProductId = _chequeLineViewModel.Id,
                Evaluation = _chequeLineViewModel.Rating.Evaluation,
                ReasonIndex = SelectedLowEvaluationReason.Index,
                Comment = Comment,
                UploadResultTaskSource = completion
            };

            OnProductEvaluationRequest?.Invoke(this, uploadProductEvaluation);

            if (await completion.Task)
            {
                _appliedEvaluation = _chequeLineViewModel.Rating.Evaluation;
            }
        }
        /// <summary>
        /// Because this is async void, the property setter that calls it continues at once and
        /// restores the rating before the keyboard is hidden.
        /// </summary>
        private async void HideSoftInputAsync()
        {
            await Task.Delay(100); //Some racing condition lies here. The better way is to get keyboard closed event from the device.

            _deviceService.HideSoftInput();
        }
    }
}
