/*
 * Base view that shows content for whatever object is bound to CurrentContent, but holds each
 * change until a subclass completes the shared completion source. Dispose detaches the binding and
 * tears down the content before base disposal.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public abstract class SelectableContentView : DisposableView
    {
        public static readonly BindableProperty CurrentContentProperty =
            BindableProperty.Create(nameof(CurrentContent), typeof(object), typeof(SelectableContentView), null,
                BindingMode.OneWay, null, CurrentContentPropertyChanged);

        protected bool _currentContentIsChangingImplicitly;
        /// <summary>
        /// Subclasses must complete this once they are ready; until then, pending changes wait, and
        /// if it is never completed, ChangeContent is never called.
        /// </summary>
        protected TaskCompletionSource<bool> _contentChooserInitializationCompletionSource = new TaskCompletionSource<bool>();

        protected abstract void ChangeContent(object viewModel);

        public static async void CurrentContentPropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            // Null values are ignored, so setting CurrentContent to null leaves the current
            // content in place.
            if (!(bindable is SelectableContentView view) || newValue is null)
            {
                return;
            }

            await view._contentChooserInitializationCompletionSource.Task;

            view.ChangeContent(newValue);
        }

        public object CurrentContent
        {
            get => GetValue(CurrentContentProperty);
            set => SetValue(CurrentContentProperty, value);
        }

        public override void Dispose()
        {
            // The binding is removed first so that a late source update cannot trigger
            // ChangeContent during teardown.
            RemoveBinding(CurrentContentProperty);
            (Content as IDisposable)?.Dispose();

            if (Content != null)
                Content.BindingContext = null;

            Content = null;

            base.Dispose();
        }
    }
}
