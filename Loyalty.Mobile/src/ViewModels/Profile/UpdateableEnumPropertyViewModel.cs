/*
 * Base for an enum-valued profile field that loads its data asynchronously. Each Update cancels
 * the previous request and races the new one against a completion source. The earlier call then
 * resolves with default(T), which is passed to OnSuccess. Subclasses supply the request and the
 * success and failure handling.
 */
using Loyalty.Mobile.ViewModels.Extensions;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public abstract class UpdateableEnumPropertyViewModel<T> : EnumPropertyViewModel
    {
        private TaskCompletionSource<T> _cancelDismissTaskSource;
        private CancellationTokenSource _updateCancellationTokenSource;
        private bool _isUpdating;

        protected abstract Func<Task<T>> GetResultFunc(CancellationToken token);
        protected abstract void OnSuccess(T requestResult);
        protected abstract void OnException(Exception exception);

        public bool IsUpdating
        {
            get => _isUpdating;
            set => SetProperty(ref _isUpdating, value, nameof(IsUpdating));
        }

        protected virtual async Task Update()
        {
            // Cancelling the old source signals the earlier request's token. Through its
            // registration, it also completes the earlier completion source.
            _updateCancellationTokenSource?.Cancel();
            if (_updateCancellationTokenSource == null || _updateCancellationTokenSource.IsCancellationRequested)
            {
                _updateCancellationTokenSource = new CancellationTokenSource();
            }

            // Completing the old source releases any Update still awaiting it. A source that has
            // run to completion is replaced, so each call races against a fresh one.
            _cancelDismissTaskSource?.TrySetResult(default);
            if (_cancelDismissTaskSource == null || _cancelDismissTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
            {
                _cancelDismissTaskSource = new TaskCompletionSource<T>();
            }
            var token = _updateCancellationTokenSource.Token;
            token.Register(() => _cancelDismissTaskSource?.TrySetResult(default));

            // WhenAny picks whichever task finishes first, and the second await unwraps its
            // result. If GetResultFunc returns null, WhenAny throws and the exception goes to
            // OnException.
            await new Func<Task<T>>(async () => await await Task.WhenAny(GetResultFunc(token)?.Invoke(), _cancelDismissTaskSource.Task))
            .WithTryAsync(OnSuccess, OnException);
        }
    }
}
