/*
 * A panel that slides in from the bottom or top edge and back out, driven by the ShouldBeVisible
 * bindable property or by SetVisibilityAsync. On its first positive height it parks itself
 * off-screen by its own height, hides, and completes a task that any show waits on, so a show
 * requested before layout still starts from the right offset. MoveAsync picks start and end
 * translations from SnapType, runs ShiftTranslationTo and awaits its completion callback, while
 * subclasses react through the empty virtual hooks.
 */
using Loyalty.Mobile.Views.Enums;
using Loyalty.Mobile.Views.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{

    public class FlyoutView : DisposableView
    {
        #region Fields
        /// <summary>
        /// Set to 1 once the first height is measured; until then a finished hide leaves IsVisible
        /// unchanged.
        /// </summary>
        private int _sizeDefined = 0;
        /// <summary>
        /// True while SetVisibilityAsync runs, so ShouldBeVisibleChanged ignores property changes
        /// during that move.
        /// </summary>
        private bool _isMovingImplicitly;
        /// <summary>
        /// Completed once by the size handler; every show awaits it before reading Height.
        /// </summary>
        private TaskCompletionSource<bool> _heightChangedCompletionSource = new TaskCompletionSource<bool>();

        /// <summary>
        /// Duration passed to ShiftTranslationTo when IsAnimationEnabled is true; 0 is passed
        /// otherwise.
        /// </summary>
        private uint _default_animation_duration = 300;

        #endregion

        #region BackingFields

        public static readonly BindableProperty SnapTypeProperty = BindableProperty.Create(
            nameof(SnapType),
            typeof(SnapType), typeof(FlyoutView),
            defaultValue: SnapType.Default,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SnapTypePropertyChanged);

        public static readonly BindableProperty ShouldBeVisibleProperty = BindableProperty.Create(
            nameof(ShouldBeVisible),
            typeof(bool?), typeof(FlyoutView),
            defaultValue: default(bool?),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: ShouldBeVisibleChanged);

        public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create(
            nameof(IsAnimationEnabled),
            typeof(bool), typeof(FlyoutView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay);
        #endregion

        #region Props
        public SnapType SnapType
        {
            get => (SnapType)GetValue(SnapTypeProperty);
            set => SetValue(SnapTypeProperty, value);
        }

        public bool? ShouldBeVisible
        {
            get
            {
                return (bool?)GetValue(ShouldBeVisibleProperty);
            }
            set
            {
                SetValue(ShouldBeVisibleProperty, value);
            }
        }

        public bool IsAnimationEnabled
        {
            get
            {
                return (bool)GetValue(IsAnimationEnabledProperty);
            }
            set
            {
                SetValue(IsAnimationEnabledProperty, value);
            }
        }

        #endregion

        #region Events

        public static void SnapTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is FlyoutView view) || !(newValue is SnapType snapType))
                return;
            // Down anchors the panel to the bottom; any other snap type anchors it to the top.
            view.VerticalOptions = snapType.Equals(SnapType.Down) ? LayoutOptions.End : LayoutOptions.Start;
            view.OnSnapTypeChanged(snapType);
        }

        public static async void ShouldBeVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is FlyoutView view) || view._isMovingImplicitly)
                return;

            // Both null and false count as a hide request.
            var shouldBeVisible = newValue is bool nValue && nValue;

            // A null old value means this is the first assignment. The panel is already parked
            // off-screen, so a first hide only runs the request hook, without animating.
            if (oldValue != null || shouldBeVisible)
                await view.MoveAsync(shouldBeVisible);

            // The request hooks run only after the move has finished, or straight away on a first
            // hide.
            if (shouldBeVisible)
                view.OnShowRequest();
            else
                view.HideRequest();
        }

        protected virtual void FlyoutView_SizeChanged(object sender, EventArgs e)
        {
            if (Height <= 0)
                return;
            // Parks the panel one full height past its edge, for example Height 200 gives 200 for
            // Down and -200 otherwise.
            TranslationY = Height * (SnapType.Equals(SnapType.Down) ? 1 : -1);
            // Unsubscribing keeps later resizes from re-parking the panel and from calling
            // SetResult a second time, which would throw.
            SizeChanged -= FlyoutView_SizeChanged;
            IsVisible = false;
            Interlocked.Exchange(ref _sizeDefined, 1);
            _heightChangedCompletionSource.SetResult(true);
        }
        #endregion


        public FlyoutView()
        {
            SizeChanged += FlyoutView_SizeChanged;
            InputTransparent = true;
            VerticalOptions = SnapType.Equals(SnapType.Down) ? LayoutOptions.End : LayoutOptions.Start;
        }


        private async Task MoveAsync(bool shouldBeVisible)
        {
            var animationCompletionSource = new TaskCompletionSource<bool>();

            var factor = SnapType.Equals(SnapType.Down) ? 1 : -1; //Depending on where the flyout should come from

            double from;
            double to;

            if (shouldBeVisible)
            {
                // Skips the await once the height is known, so later shows start at once.
                if (!_heightChangedCompletionSource.Task.Status.Equals(TaskStatus.RanToCompletion))
                    await _heightChangedCompletionSource.Task;

                IsVisible = true;
                InputTransparent = false;
                from = Height * factor;
                // The open position is 2 units from the anchor rather than 0: 2 for Down, -2
                // otherwise.
                to = 2 * factor;
            }
            else
            {
                // A hide starts from the current translation, so a hide that interrupts a show
                // continues from where the panel is.
                from = TranslationY;
                to = Height * factor;
            }

            this.ShiftTranslationTo(from, to, translation =>
            {
                if (double.IsNaN(translation))
                {
                    // Fallback position when the animation reports NaN: 1 for Down, -(Height + 1)
                    // otherwise.
                    TranslationY = SnapType.Equals(SnapType.Down) ? 1 : -(Height + 1);
                    return;
                }
                TranslationY = translation;

                // Treats the hide as done once within rounding of the target, for example to 200
                // and translation 199.96 gives 0.04, which rounds to 0.0.
                if (Math.Round(Math.Abs(translation - to), 1) < 0.1 && !shouldBeVisible)
                {
                    OnHideCompleted();
                    if (_sizeDefined == 1)
                        IsVisible = false;
                    InputTransparent = true;
                }
            }, IsAnimationEnabled ? _default_animation_duration : 0, Easing.CubicInOut,
            (d, b) =>
            {
                // Releases the awaiting MoveAsync before the completion hooks run.
                animationCompletionSource.TrySetResult(true);
                if (shouldBeVisible)
                    OnShowCompleted();
                else
                    OnHideAnimationCompleted();
            });
            await animationCompletionSource.Task.ConfigureAwait(false);
        }

        protected virtual void OnShouldBeVisibleChanged(bool canExecute) { }

        protected virtual void OnShowRequest() { }

        protected virtual void OnShowCompleted() { }

        protected virtual void HideRequest() { }

        protected virtual void OnHideCompleted() { }

        protected virtual void OnHideAnimationCompleted() { }

        protected virtual void OnSnapTypeChanged(SnapType snapType) { }

        /// <summary>
        /// Detaches the size handler and the SnapType and ShouldBeVisible bindings.
        /// </summary>
        public override void Dispose()
        {
            SizeChanged -= FlyoutView_SizeChanged;

            RemoveBinding(SnapTypeProperty);
            RemoveBinding(ShouldBeVisibleProperty);
        }

        /// <summary>
        /// Moves the panel without changing ShouldBeVisible, so the bound value can differ from
        /// what is on screen.
        /// </summary>
        public async Task SetVisibilityAsync(bool isVisible)
        {
            _isMovingImplicitly = true;
            await MoveAsync(isVisible).ConfigureAwait(false);
            _isMovingImplicitly = false;
        }
    }
}
