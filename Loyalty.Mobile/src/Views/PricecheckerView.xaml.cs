/*
 * Code-behind for a price-check page that scans barcodes with a ZXing scanner, shows a store
 * picker and two draggable result panels (succeeded and failed), and dims the page with a toned
 * background grid while a result panel or the picker is showing. Most state lives in bindable
 * properties bound to the view model's AssociatedViewModel path. Their change callbacks run inside
 * SetValue, so callbacks chain: result visibility feeds the toned background, and hiding the
 * failed panel can hide the succeeded one. The two result panels are built from resource templates
 * only after camera permission is reported and a gate task completes. Handlers capture the scan
 * overlay and scanner view on their first layout or size event, and Dispose detaches handlers and
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Enums;
using Loyalty.Mobile.Views.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Math = System.Math;

namespace Loyalty.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PricecheckerView : DisposableView
	{
		private MotionActionGrid? _tonedBackgroundGrid;
		private DraggableView? _selectStoreDraggableView;
		private DraggableView? _priceCheckSucceededResultDraggableView;
		private DraggableView? _priceCheckFailedResultDraggableView;
		/// <summary>
		/// Gate awaited before the result panels are added to RootGrid; nothing is added until its
		/// task completes.
		/// </summary>
		private TaskCompletionSource<bool> _rootGridAddChildrenInitiallyTaskSource;
		/// <summary>
		/// Scroll offset from the previous Scrolled event, used to turn each event into a delta.
		/// </summary>
		private double _lastScrollViewScrolllY;
		private View? _scanView;
		private ZXingScannerView _zXingScannerView;
		/// <summary>
		/// Fraction of the scanner's shorter side used for the centred highlighted square.
		/// </summary>
		private double _highlightedAreaFactor;
		/// <summary>
		/// While true, hiding the failed panel does not cascade into hiding the succeeded panel;
		/// set around batches of SetValue calls whose callbacks run synchronously.
		/// </summary>
		private bool _isVisiblityChangingImplicitly;

		public Color DynamicTonnedBackgroundColor
		{
			get => (Color)GetValue(DynamicTonnedBackgroundColorProperty);
			set => SetValue(DynamicTonnedBackgroundColorProperty, value);
		}

		/// <summary>
		/// Fades the toned grid in or out; the grid is made visible before the fade-in and only
		/// made invisible after the fade-out ends, so it stays tappable while fading out.
		/// </summary>
		private static void IsTonnedBackgroundVisiblePropertyChanged(BindableObject bindable, object oldValue,
			object newValue)
		{
			if (bindable is not PricecheckerView view ||
			    newValue is not bool isVisible)
			{
				return;
			}

			if (isVisible)
			{
				view._tonedBackgroundGrid!.IsVisible = true;

				// Opacity runs from 0 up to 0.5, so the page beneath stays partly visible.
				view._tonedBackgroundGrid!.AnimateDoubleTo(0, 0.5, 1, d => { view._tonedBackgroundGrid!.Opacity = d; },
					250);
			}
			else
			{
				view._tonedBackgroundGrid!.AnimateDoubleTo(0.5, 0, 1, d => { view._tonedBackgroundGrid!.Opacity = d; },
					250, null, () => view._tonedBackgroundGrid!.IsVisible = false);
			}
		}

		public bool IsTonnedBackgroundVisible
		{
			get => (bool)GetValue(IsTonnedBackgroundVisibleProperty);
			set => SetValue(IsTonnedBackgroundVisibleProperty, value);
		}

		/// <summary>
		/// Store picker visibility drives the toned background directly, unlike the result panels,
		/// which go through CheckTonnedBackgroundVisibility.
		/// </summary>
		private static void IsStorePickerVisiblePropertyChanged(BindableObject bindable, object oldValue,
			object newValue)
		{
			if (bindable is not PricecheckerView view ||
			    newValue is not bool isStorePickerVisible)
			{
				return;
			}

			view.SetValue(IsTonnedBackgroundVisibleProperty, isStorePickerVisible);
		}

		public bool IsStorePickerVisible
		{
			get => (bool)GetValue(IsStorePickerVisibleProperty);
			set => SetValue(IsStorePickerVisibleProperty, value);
		}

		/// <summary>
		/// On any change the background is re-evaluated from both result flags; when the succeeded
		/// result is hidden, the scanner also stops analysing frames.
		/// </summary>
		private static void IsPriceCheckSucceededResultVisiblePropertyChanged(BindableObject bindable, object oldValue,
			object newValue)
		{
			if (bindable is not PricecheckerView view ||
			    newValue is not bool isResultVisible)
			{
				return;
			}

			view.CheckTonnedBackgroundVisibility();

			if (isResultVisible)
			{
				return;
			}

			view._zXingScannerView.IsAnalyzing = false;
		}

		public bool IsPriceCheckSucceededResultVisible
		{
			get => (bool)GetValue(IsPriceCheckSucceededResultVisibleProperty);
			set => SetValue(IsPriceCheckSucceededResultVisibleProperty, value);
		}

		public double WorkAreaHeight
		{
			get => (double)GetValue(WorkAreaHeightProperty);
			set => SetValue(WorkAreaHeightProperty, value);
		}

		public double ScanAreaHeight
		{
			get => (double)GetValue(ScanAreaHeightProperty);
			set => SetValue(ScanAreaHeightProperty, value);
		}

		public ICommand ScanCodeCommand
		{
			get => (ICommand)GetValue(ScanCodeCommandProperty);
			set => SetValue(ScanCodeCommandProperty, value);
		}

		public ICommand CheckPriceCommand
		{
			get => (ICommand)GetValue(CheckPriceCommandProperty);
			set => SetValue(CheckPriceCommandProperty, value);
		}

		public double HighlightedWidth
		{
			get => (double)GetValue(HighlightedWidthProperty);
			set => SetValue(HighlightedWidthProperty, value);
		}

		public double HighlightedHeight
		{
			get => (double)GetValue(HighlightedHeightProperty);
			set => SetValue(HighlightedHeightProperty, value);
		}

		/// <summary>
		/// Hiding the failed panel re-evaluates the background. Showing it slides the succeeded
		/// panel aside instead of moving the failed panel.
		/// </summary>
		private static void IsPriceCheckFailedResultVisiblePropertyChanged(BindableObject bindable, object oldValue,
			object newValue)
		{
			if (bindable is not PricecheckerView view ||
			    newValue is not bool isResultVisible)
			{
				return;
			}

			if (!isResultVisible)
			{
				// An explicit hide, for example from the view model binding, also hides the
				// succeeded panel; HideAllDialogs and the scan button set the flag to skip this.
				if (!view._isVisiblityChangingImplicitly)
				{
					view.SetValue(IsPriceCheckSucceededResultVisibleProperty, false);
				}

				view.CheckTonnedBackgroundVisibility();

				return;
			}

			// Direction sign taken from the succeeded panel's SnapType: Down gives 1, anything
			// else gives -1.
			var scaleFactor = 1;
			var failedView = view._priceCheckSucceededResultDraggableView;
			if (failedView is not null)
			{
				scaleFactor = failedView.SnapType.Equals(SnapType.Down) ? 1 : -1;
			}

			// Measures the failed panel at the page width with unbounded height to get its
			// requested height before it has been laid out.
			var desiredSize =
				view._priceCheckFailedResultDraggableView!.Measure(view.Width, double.PositiveInfinity);

			// Target offset is sign × (succeeded height − failed requested height); for example
			// 500 and 200 with SnapType Down give 300. The succeeded panel is hidden once the
			// animation finishes.
			view._priceCheckSucceededResultDraggableView!.AnimateDoubleTo(
				view._priceCheckSucceededResultDraggableView!.TranslationY,
				scaleFactor *
				(view._priceCheckSucceededResultDraggableView!.Height - desiredSize.Request.Height),
				1,
				d => { view._priceCheckSucceededResultDraggableView!.TranslationY = d; },
				250, null, () => view._priceCheckSucceededResultDraggableView!.IsVisible = false);
		}

		public bool IsPriceCheckFailedResultVisible
		{
			get => (bool)GetValue(IsPriceCheckFailedResultVisibleProperty);
			set => SetValue(IsPriceCheckFailedResultVisibleProperty, value);
		}

		/// <summary>
		/// Only a change to true does anything. The succeeded panel is added before the failed one,
		/// so in RootGrid the failed panel renders above it.
		/// </summary>
		private static async void IsCameraPermissionReceivedPropertyChanged(BindableObject bindable, object oldValue,
			object newValue)
		{
			if (bindable is not PricecheckerView view ||
			    newValue is not bool isCameraPermissionReceived ||
			    !isCameraPermissionReceived)
			{
				return;
			}

			// Waits until the gate opens, so the panels are not added before RootGrid's initial
			// children.
			await view._rootGridAddChildrenInitiallyTaskSource.Task;

			if (view.Resources["PriceCheckSucceededResultTemplate"] is DataTemplate priceCheckSucceededResultTemplate &&
			    priceCheckSucceededResultTemplate.CreateContent() is DraggableView priceCheckSucceededResultView)
			{
				view._priceCheckSucceededResultDraggableView = priceCheckSucceededResultView;
				view.RootGrid.Children.Add(priceCheckSucceededResultView);
			}

			// Yields once between the two additions rather than adding both in one synchronous
			// step.
			await Task.Delay(1);

			if (view.Resources["PriceCheckFailedResultTemplate"] is DataTemplate priceCheckFailedResultLayoutTemplate &&
			    priceCheckFailedResultLayoutTemplate.CreateContent() is DraggableView priceCheckFailedResultView)
			{
				view._priceCheckFailedResultDraggableView = priceCheckFailedResultView;
				view.RootGrid.Children.Add(priceCheckFailedResultView);
			}
		}

		public bool IsCameraPermissionReceived
		{
			get => (bool)GetValue(IsCameraPermissionReceivedProperty);
			set => SetValue(IsCameraPermissionReceivedProperty, value);
		}

		/// <summary>
		/// The factor must be set before any SizeChanged event reaches
		/// ZXingScannerView_SizeChanged.
		/// </summary>
		public PricecheckerView()
		{
			_rootGridAddChildrenInitiallyTaskSource = new TaskCompletionSource<bool>();
			_highlightedAreaFactor = 0.75;

			SetDynamicResource(DynamicTonnedBackgroundColorProperty, "TonnedBackgroundColor");

			InitializeComponent();

			// Each path resolves to AssociatedViewModel.<property name>, because nameof yields
			// only the last identifier of each part.
			SetBinding(IsPriceCheckSucceededResultVisibleProperty,
				new Binding($"{nameof(PricecheckerViewModel.AssociatedViewModel)}.{nameof(IsPriceCheckSucceededResultVisible)}"));

			SetBinding(IsPriceCheckFailedResultVisibleProperty,
				new Binding($"{nameof(PricecheckerViewModel.AssociatedViewModel)}.{nameof(IsPriceCheckFailedResultVisible)}"));

			// OneWayToSource: the view pushes picker visibility to the view model but never reads
			// it back.
			SetBinding(IsStorePickerVisibleProperty,
				new Binding($"{nameof(PricecheckerViewModel.AssociatedViewModel)}.{nameof(IsStorePickerVisible)}",
					BindingMode.OneWayToSource));

			// OneTime for both commands: they are read once when the binding context is applied.
			SetBinding(ScanCodeCommandProperty,
				new Binding($"{nameof(PricecheckerViewModel.AssociatedViewModel)}.{nameof(ScanCodeCommand)}",
					BindingMode.OneTime));

			SetBinding(CheckPriceCommandProperty,
				new Binding($"{nameof(PricecheckerViewModel.AssociatedViewModel)}.{nameof(CheckPriceCommand)}",
					BindingMode.OneTime));

			SetBinding(IsCameraPermissionReceivedProperty,
				new Binding($"{nameof(PricecheckerViewModel.AssociatedViewModel)}.{nameof(IsCameraPermissionReceived)}",
					BindingMode.OneWay));

			SizeChanged += View_SizeChanged;
		}

		private void TonedBackgroundVGrid_OnPress(object sender, EventArgs e)
		{
			HideAllDialogs();
		}

		/// <summary>
		/// Hides the picker and both results without the failed-panel cascade; the flag is reset
		/// afterwards so later explicit hides cascade again.
		/// </summary>
		private void HideAllDialogs()
		{
			_isVisiblityChangingImplicitly = true;

			SetValue(IsStorePickerVisibleProperty, false);
			SetValue(IsPriceCheckSucceededResultVisibleProperty, false);
			SetValue(IsPriceCheckFailedResultVisibleProperty, false);

			_isVisiblityChangingImplicitly = false;
		}

		private void PointTheStoreLabel_Tapped(object sender, EventArgs e)
		{
			SetValue(IsStorePickerVisibleProperty, true);
		}

		/// <summary>
		/// Sums X and Y up the parent chain until the given parent is reached. For example, a view
		/// at (10,5) inside a layout at (20,30) whose parent is the target gives (30,35). If the
		/// chain ends before reaching the parent, the sum so far is returned.
		/// </summary>
		private (double X, double Y) GetCoordRelToParent(View view, View parent)
		{
			var x = view.X;
			var y = view.Y;

			if (view.Parent is View p && p != parent)
			{
				var (dx, dy) = GetCoordRelToParent(p, parent);
				x += dx;
				y += dy;
			}

			return (x, y);
		}

		private void StorePicker_OnSelected(object sender, EventArgs e)
		{
			SetValue(IsStorePickerVisibleProperty, false);
		}

		/// <summary>
		/// Keeps PancakeView's vertical offset tied to scrolling: it starts at the description
		/// label's bottom, moves up by each downward scroll delta down to 0, and moves back down
		/// only while the scroll position is above the label's bottom.
		/// </summary>
		private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
		{
			if (e.ScrollY <= 0)
			{
				// At or above the top, the offset resets to the label bottom, for example 120.
				PancakeView.TranslationY = DescriptionLabel.Bounds.Bottom;
			}
			else
			{
				// Positive when scrolling down. With label bottom 120, going from 0 to 50 gives
				// 50, so the offset becomes 120 − 50 = 70.
				var scrolledProgress = e.ScrollY - _lastScrollViewScrolllY;
				var resultProgress = PancakeView.TranslationY - scrolledProgress;

				if (scrolledProgress > 0)
				{
					if (resultProgress > 0)
					{
						PancakeView.TranslationY = Math.Max(0, resultProgress);
					}
					else
					{
						PancakeView.TranslationY = 0;
					}
				}
				else if (scrolledProgress < 0)
				{
					// Scrolling back from 50 to 30 gives −20, so the result is 90; this is applied
					// because 30 < 120, and it is capped at 120.
					if (e.ScrollY < DescriptionLabel.Bounds.Bottom && resultProgress > 0)
					{
						PancakeView.TranslationY = Math.Min(DescriptionLabel.Bounds.Bottom, resultProgress);
					}
				}
			}

			// A zero delta changes nothing but still updates the stored offset.
			_lastScrollViewScrolllY = e.ScrollY;
		}

		/// <summary>
		/// Asks the scan command for camera permission via a TaskCompletionSource. If permission is
		/// granted, it shows the scan overlay, starts analysing, hides the failed panel without
		/// cascading and, if the succeeded panel is hidden, slides it back in.
		/// </summary>
		private async void ScanBarButton_Tapped(object sender, Args.ObjectSelectedEventArgs e)
		{
			if (ScanCodeCommand is not Xamarin.Forms.Command command ||
			    !command.CanExecute(null))
			{
				return;
			}

			var isCameraPermissionReceivedTaskSource = new TaskCompletionSource<bool>();
			// The command receives the completion source; this method waits on whatever result the
			// command sets on it.
			command?.Execute(isCameraPermissionReceivedTaskSource);

			if (!await isCameraPermissionReceivedTaskSource.Task)
			{
				return;
			}

			if (!_scanView!.IsVisible)
			{
				_scanView!.IsVisible = true;

				_scanView!.AnimateDoubleTo(0, 1, 1, d => { _scanView!.Opacity = d; }, 150);
			}

			_zXingScannerView.IsAnalyzing = true;

			_isVisiblityChangingImplicitly = true;

			SetValue(IsPriceCheckFailedResultVisibleProperty, false);

			_isVisiblityChangingImplicitly = false;

			// An already visible succeeded panel is left where it is.
			if (_priceCheckSucceededResultDraggableView!.IsVisible)
			{
				return;
			}

			var scaleFactor = 1;
			var failedView = _priceCheckSucceededResultDraggableView;
			if (failedView is not null)
			{
				scaleFactor = failedView.SnapType.Equals(SnapType.Down) ? 1 : -1;
			}

			_priceCheckSucceededResultDraggableView!.IsVisible = true;

			// Where the failed panel's edge sits: its height minus its signed offset. For example,
			// height 300 and offset 0 give 300.
			var translationY = _priceCheckFailedResultDraggableView!.Height -
			                   (scaleFactor *
			                    _priceCheckFailedResultDraggableView!.TranslationY);

			// With a succeeded height of 500 and sign 1, the target passed is 500 − 300 = 200.
			_priceCheckSucceededResultDraggableView!.ShiftTranslationTo(
				scaleFactor * (_priceCheckSucceededResultDraggableView!.Height - translationY),
				2 * scaleFactor,
				d => { _priceCheckSucceededResultDraggableView!.TranslationY = d; },
				250);
		}

		private void ZXingScannerView_OnScanResult(ZXing.Result result)
		{
			// The scanner reports on its own thread; the overlay and the command are the main thread's.
			Device.BeginInvokeOnMainThread(() =>
			{
				_scanView!.AnimateDoubleTo(1, 0, 1, d => { _scanView!.Opacity = d; }, 150,
					null, () => _scanView!.IsVisible = false);

				// If the command is missing or cannot execute, the scan result is dropped and
				// analysis stays on, though the overlay still fades.
				if (CheckPriceCommand is not Xamarin.Forms.Command command ||
				    !command.CanExecute(null))
				{
					return;
				}

				command?.Execute(result);

				// Stops analysing after one result, so a single scan triggers one price check.
				_zXingScannerView.IsAnalyzing = false;
			});
		}

		/// <summary>
		/// Captures the scan overlay on its first layout change only and then unsubscribes.
		/// </summary>
		private void ScanView_LayoutChanged(object sender, EventArgs e)
		{
			if (sender is not Layout layout)
			{
				return;
			}

			layout.LayoutChanged -= ScanView_LayoutChanged;

			_scanView = layout;
		}

		/// <summary>
		/// Captures the scanner once and computes the margins around a centred square of 0.75 of
		/// the shorter side. For example, a 400×600 scanner gives a 300 square, so HighlightedWidth
		/// = 50 and HighlightedHeight = 150.
		/// </summary>
		private void ZXingScannerView_SizeChanged(object sender, EventArgs e)
		{
			if (sender is not ZXingScannerView zXingScannerView)
			{
				return;
			}

			zXingScannerView.SizeChanged -= ZXingScannerView_SizeChanged;

			_zXingScannerView = zXingScannerView;

			var size = Math.Min(_zXingScannerView.Width, _zXingScannerView.Height);
			var hWidth = (_zXingScannerView.Width - (size * _highlightedAreaFactor)) / 2;
			var hHeight = (_zXingScannerView.Height - (size * _highlightedAreaFactor)) / 2;

			SetValue(HighlightedWidthProperty, hWidth);
			SetValue(HighlightedHeightProperty, hHeight);
		}

		/// <summary>
		/// The background is on when either result panel is visible; store picker visibility is not
		/// considered here.
		/// </summary>
		private void CheckTonnedBackgroundVisibility()
		{
			SetValue(IsTonnedBackgroundVisibleProperty,
				IsPriceCheckSucceededResultVisible || IsPriceCheckFailedResultVisible);
		}

		/// <summary>
		/// Detaches handlers inside the panels by passing actions keyed by child name, then
		/// page-level handlers, triggers and every binding, with base.Dispose last.
		/// </summary>
		public override void Dispose()
		{
			_selectStoreDraggableView!.Dispose(new Dictionary<string, Action<View>>
			{
				{
					"StorePicker", x =>
					{
						if (x is not StorePicker storePicker)
						{
							return;
						}

						storePicker.OnSelected -= StorePicker_OnSelected;
					}
				}
			});

			_priceCheckSucceededResultDraggableView?.Dispose(
				new Dictionary<string, Action<View>>
				{
					{
						"ZXingScannerView", x =>
						{
							if (x is not ZXingScannerView zXingScannerView)
							{
								return;
							}

							zXingScannerView.OnScanResult -= ZXingScannerView_OnScanResult;
							zXingScannerView.SizeChanged -= ZXingScannerView_SizeChanged;
						}
					}
				});

			_priceCheckFailedResultDraggableView?.Dispose();

			_tonedBackgroundGrid!.RemoveBinding(VisualElement.BackgroundColorProperty);
			_tonedBackgroundGrid.Effects.Clear();
			_tonedBackgroundGrid.OnPress -= TonedBackgroundVGrid_OnPress;

			MainScrollView.Scrolled -= ScrollView_Scrolled;

			SelectStoreLabel.GestureRecognizers.Clear();

			CameraPermissionStackLayout.Triggers.Clear();
			GetCameraPermissionButton.Dispose();

			ScanStackLayout.Triggers.Clear();
			ScanButton.Dispose();

			// Clears bindings on all bindable properties declared here, including those never
			// bound in the constructor.
			RemoveBinding(DynamicTonnedBackgroundColorProperty);
			RemoveBinding(IsTonnedBackgroundVisibleProperty);
			RemoveBinding(IsStorePickerVisibleProperty);
			RemoveBinding(IsPriceCheckSucceededResultVisibleProperty);
			RemoveBinding(WorkAreaHeightProperty);
			RemoveBinding(ScanAreaHeightProperty);
			RemoveBinding(ScanCodeCommandProperty);
			RemoveBinding(CheckPriceCommandProperty);
			RemoveBinding(HighlightedWidthProperty);
			RemoveBinding(HighlightedHeightProperty);
			RemoveBinding(IsPriceCheckFailedResultVisibleProperty);
			RemoveBinding(IsCameraPermissionReceivedProperty);

			base.Dispose();
		}
	}
}
