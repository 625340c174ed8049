/*
 * Implements a panel that snaps to the top (SnapType.Up) or bottom (SnapType.Down) and can be
 * dragged toward its closing edge by a handle element: the foot handle for Up, the head handle
 * otherwise. Drag steps move the view through TranslationY. When the handle's IsTapped turns
 * false, IsTappedPropertyChanged decides whether to hide the panel from the final position or the
 * size of the last step. Corner, margin, handle and border setup wait on a task that completes at
 * the first SizeChanged. Disposal detaches the handles, then walks the visual tree to run
 * per-AutomationId actions and clear behaviors, triggers, gestures and effects.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.Views.Args;
using DragEventArgs = Loyalty.Mobile.Views.Args.DragEventArgs;
using Loyalty.Mobile.Views.Enums;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DraggableView : FlyoutView
    {
        #region Attributes

        /// <summary>
        /// OnSnapTypeChanged binds this two-way to the active handle's IsTapped. A change to false
        /// means a drag was released, and the callback then judges whether to dismiss.
        /// </summary>
        public static BindableProperty IsTappedProperty =
            BindableProperty.Create(nameof(IsTapped), typeof(bool), typeof(DraggableView), null,
                BindingMode.TwoWay, null, IsTappedPropertyChanged);

        /// <summary>
        /// Offset of the most recent drag step only, not a running total; reset to 0 after every
        /// release.
        /// </summary>
        double _lastYOffset;
        /// <summary>
        /// A final step larger than this (10, set in the constructor) toward the closing edge
        /// counts as a flick and hides the panel even if it moved less than half its height.
        /// </summary>
        int _scrollInEpsilon;
        /// <summary>
        /// Completed once by View_SizeChanged; ApplyBorder and OnSnapTypeChanged await it so their
        /// changes land only after the view has been sized once.
        /// </summary>
        TaskCompletionSource<bool> _sizeChangedTaskSource;
        public static BindableProperty IsDragEnabledProperty =
            BindableProperty.Create(nameof(IsDragEnabled), typeof(bool), typeof(DraggableView), true,
                BindingMode.TwoWay);

        public static BindableProperty DesiredHeightProperty =
            BindableProperty.Create(nameof(DesiredHeight), typeof(double), typeof(DraggableView), null,
                BindingMode.TwoWay, null, DesiredHeightPropertyChanged);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(DraggableView), null,
                BindingMode.TwoWay);

        public static BindableProperty IsBorderVisibleProperty =
            BindableProperty.Create(nameof(IsBorderVisible), typeof(bool), typeof(DraggableView), false,
                BindingMode.TwoWay, null, IsBorderVisiblePropertyChanged);

        /// <summary>
        /// Set to 10; used as extra content spacing and, doubled, as the 20-unit corner radius.
        /// </summary>
        double _defaultMargin;
        #endregion

        #region Events

        public event EventHandler OnShow;
        public event EventHandler OnHide;

        #endregion

        /// <summary>
        /// Example with Height 400 and SnapType Up: release at TranslationY -250 (below -200)
        /// hides; release at -50 after a last step of -15 (below -10) also hides; release at -50
        /// after a step of -5 keeps it shown. Down mirrors this with positive values.
        /// </summary>
        static void IsTappedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is DraggableView view) || !(newValue is bool isTapped)) return;

            if (!isTapped)
                if (view.SnapType.Equals(SnapType.Up) && (view.TranslationY < -view.Height / 2 || view._lastYOffset < -view._scrollInEpsilon) ||
                    view.SnapType.Equals(SnapType.Down) && (view.TranslationY > view.Height / 2 || view._lastYOffset > view._scrollInEpsilon))
                    view.ShouldBeVisible = false;

            // Runs on every IsTapped change so an offset from an earlier drag cannot trigger a
            // later dismissal.
            view._lastYOffset = 0;
        }

        public bool IsTapped
        {
            get => (bool) GetValue(IsTappedProperty);
            set => SetValue(IsTappedProperty, value);
        }

        public bool IsDragEnabled
        {

            get => (bool) GetValue(IsDragEnabledProperty);
            set => SetValue(IsDragEnabledProperty, value);
        }

        /// <summary>
        /// Sizes the content presenter so it plus the visible handle and margin add up to the
        /// desired height. Values of zero or below, or a missing presenter, leave it unchanged.
        /// Example: desired 300, measured head 24, margin 10 gives HeightRequest 266.
        /// </summary>
        static void DesiredHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is DraggableView view) || !(newValue is double desiredHeight) ||
                desiredHeight <= 0 ||
                !(view.Content.FindByName("ContentPresenter") is ContentPresenter contentPresenter)) return;

            var height = desiredHeight;
            if (view.SnapType.Equals(SnapType.Down))
            {
                if (view.Content.FindByName("HeadDragElement") is DragStackLayout head)
                {
                    // Unbounded height makes Measure return the handle's natural height at the
                    // view's current width.
                    var headSize = head.Measure(view.Width, double.PositiveInfinity);
                    height -= headSize.Request.Height + view._defaultMargin;
                }
            }
            else if (view.Content.FindByName("FootDragElement") is DragStackLayout foot)
            {
                var footSize = foot.Measure(view.Width, double.PositiveInfinity);
                height -= footSize.Request.Height + view._defaultMargin;
            }

            contentPresenter.HeightRequest = height;
        }

        public double DesiredHeight
        {
            get => (double) GetValue(DesiredHeightProperty);
            set => SetValue(DesiredHeightProperty, value);
        }

        public Color BorderColor
        {
            get => (Color) GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        static void IsBorderVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is DraggableView view) || !(newValue is bool isBorderVisible)) return;

            // Not awaited; ApplyBorder itself waits for the first size change, so the setter
            // returns at once.
            _ = view.ApplyBorder(isBorderVisible);
        }

        public bool IsBorderVisible
        {
            get => (bool) GetValue(IsBorderVisibleProperty);
            set => SetValue(IsBorderVisibleProperty, value);
        }

        public DraggableView()
        {
            _scrollInEpsilon = 10;
            _sizeChangedTaskSource = new TaskCompletionSource<bool>();
            _defaultMargin = 10;

            // Keeps BorderColor following the "FrameBorderColor" resource until CommonDispose
            // removes the link.
            SetDynamicResource(BorderColorProperty, "FrameBorderColor");
            InitializeComponent();
            SizeChanged += View_SizeChanged;
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself, and TrySetResult keeps any repeat from
        /// throwing.
        /// </summary>
        void View_SizeChanged(object sender, EventArgs e)
        {
            if (!(sender is View view)) return;
            view.SizeChanged -= View_SizeChanged;
            _sizeChangedTaskSource.TrySetResult(true);
        }

        /// <summary>
        /// Clamps so an Up panel never moves below TranslationY -1 and a Down panel never above 1.
        /// Example: Up, TranslationY -30, step +40 gives Math.Min(-1, 10) = -1.
        /// </summary>
        void DragStackLayout_OnDragging(object sender, DragEventArgs e)
        {
            _lastYOffset = e.YOffset;
            if (SnapType.Equals(SnapType.Up))
                TranslationY = Math.Min(-1, TranslationY + e.YOffset);
            else
                TranslationY = Math.Max(1, TranslationY + e.YOffset);
        }

        /// <summary>
        /// async void, so it returns to the caller at the first await and applies the layout only
        /// after the first size change. Margins are added to the presenter's current margin, not
        /// set to fixed values.
        /// </summary>
        protected override async void OnSnapTypeChanged(SnapType snapType)
        {
            await _sizeChangedTaskSource.Task;

            if (snapType.Equals(SnapType.Up))
            {
                if (Content.FindByName("PancakeView") is PancakeView pancakeView)
                {
                    // Up panels round their bottom corners; Down panels round the top ones.
                    pancakeView.CornerRadius = new CornerRadius(0, 0, _defaultMargin * 2, _defaultMargin * 2);
                }

                if (Content.FindByName("FootDragElement") is DragStackLayout footDragStackLayout)
                {
                    // With drag disabled the handle is hidden and neither the drag handler nor the
                    // IsTapped binding is attached, so the panel cannot be dismissed by dragging.
                    footDragStackLayout.IsVisible = IsDragEnabled;
                    if (IsDragEnabled)
                    {
                        footDragStackLayout.OnDragging += DragStackLayout_OnDragging;
                        SetBinding(IsTappedProperty, new Binding(nameof(IsTapped), BindingMode.TwoWay, null, null, null,
                            footDragStackLayout));
                    }
                }

                if (Content.FindByName("ContentPresenter") is ContentPresenter contentPresenter)
                {
                    contentPresenter.Margin = new Thickness(contentPresenter.Margin.Left,
                        contentPresenter.Margin.Top + _defaultMargin,
                        contentPresenter.Margin.Right,
                        contentPresenter.Margin.Bottom + _defaultMargin);
                }
            }
            else
            {
                if (Content.FindByName("PancakeView") is PancakeView pancakeView)
                {
                    pancakeView.CornerRadius = new CornerRadius(_defaultMargin * 2, _defaultMargin * 2, 0, 0);
                }
                
                if (Content.FindByName("HeadDragElement") is DragStackLayout headDragStackLayout)
                {
                    headDragStackLayout.IsVisible = IsDragEnabled;
                    if (IsDragEnabled)
                    {
                        headDragStackLayout.OnDragging += DragStackLayout_OnDragging;
                        SetBinding(IsTappedProperty, new Binding(nameof(IsTapped), BindingMode.TwoWay, null, null, null,
                            headDragStackLayout));
                    }
                }

                if (Content.FindByName("ContentPresenter") is ContentPresenter contentPresenter)
                {
                    // The top margin grows only when drag is disabled and the head is hidden; the
                    // bottom margin always grows.
                    var marginTop = contentPresenter.Margin.Top;
                    if (!IsDragEnabled)
                        marginTop = contentPresenter.Margin.Top + _defaultMargin;
                    
                    contentPresenter.Margin = new Thickness(contentPresenter.Margin.Left,
                        marginTop,
                        contentPresenter.Margin.Right,
                        contentPresenter.Margin.Bottom + _defaultMargin);
                }
            }
        }

        protected override void OnShowCompleted()
        {
            // Both events are raised from base-class hooks with empty arguments.
            OnShow?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnHideAnimationCompleted()
        {
            OnHide?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Flattens the tree below a layout. Nested views are added and searched recursively, but a
        /// DisposableView is added without collecting its children. The root layout itself is not
        /// included; a non-layout root yields a list holding only itself.
        /// </summary>
        List<View> GetChildren(View rootView)
        {
            var result = new List<View>();

            if (rootView is Layout layout)
            {
                foreach (var child in layout.Children)
                    if (child is DisposableView view)
                    {
                        result.Add(view);
                    }
                    else if (child is View mobileView)
                    {
                        result.Add(mobileView);
                        result.AddRange(GetChildren(mobileView));
                    }
            }
            else
            {
                result.Add(rootView);
            }

            return result;
        }

        async Task ApplyBorder(bool isVisible)
        {
            await _sizeChangedTaskSource.Task;

            // Returns quietly if there is no content or no PancakeView.
            if (!(Content?.FindByName("PancakeView") is PancakeView view)) return;

            // Thickness stays 1 in both cases and only the color changes, so toggling the border
            // does not alter the layout size.
            if (isVisible)
                view.Border = new Border {Color = BorderColor, Thickness = 1};
            else
                view.Border = new Border {Color = Color.Transparent, Thickness = 1};
        }

        public override void Dispose()
        {
            // An empty map means no per-AutomationId actions run.
            CommonDispose(new Dictionary<string, Action<View>>());
        }

        public override void Dispose(IDictionary<string, Action<View>> disposeActions)
        {
            CommonDispose(disposeActions);
        }

        /// <summary>
        /// Handles are detached first, then each collected child is cleaned, and the base disposal
        /// runs last.
        /// </summary>
        void CommonDispose(IDictionary<string, Action<View>> disposeActions)
        {
            RemoveDynamicResource(BorderColorProperty);

            if (Content.FindByName("FootDragElement") is DragStackLayout footHead)
            {
                footHead.Effects.Clear();
                footHead.OnDragging -= DragStackLayout_OnDragging;
                // Removes the handle's IsTapped binding so the handle no longer feeds this view's
                // IsTapped.
                footHead.RemoveBinding(DragStackLayout.IsTappedProperty);
            }

            if (Content.FindByName("HeadDragElement") is DragStackLayout headDrag)
            {
                headDrag.Effects.Clear();
                headDrag.OnDragging -= DragStackLayout_OnDragging;
                headDrag.RemoveBinding(DragStackLayout.IsTappedProperty);
            }

            var children = GetChildren(Content);

            children.ForEach(x =>
            {
                // A caller-supplied action runs before the view's own cleanup, including for
                // DisposableView children.
                if (!string.IsNullOrEmpty(x.AutomationId) && disposeActions.TryGetValue(x.AutomationId, out var action))
                    action(x);
                
                if (x is DisposableView disposableView)
                {
                    disposableView.Dispose();
                    // DisposableView children handle their own cleanup, so the behavior and
                    // collection clearing below is skipped for them.
                    return;
                }
                
                // Copies the behaviors first so each can be disposed before the collection is
                // cleared.
                x.Behaviors.ToList().ForEach(d =>
                {
                    if (d is IDisposable disposable) disposable.Dispose();
                });

                x.Behaviors.Clear();
                x.Triggers.Clear();
                x.GestureRecognizers.Clear();
                x.Effects.Clear();
            });

            base.Dispose();
        }
    }
}
