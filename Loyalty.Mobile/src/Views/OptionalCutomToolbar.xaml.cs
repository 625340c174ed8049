/*
 * Hosts a toolbar of mandatory items (CustomToolbar), an extension panel of optional items
 * (ToolbarExtensionView) and a MotionActionGridView grid, and keeps one SelectedItem in step
 * across them. Bound properties supply the item lists and the visibility flags. Taps on the
 * toolbar, the panel or the grid show or hide the panel through SetToolbarExtensionVisibilityAsync
 * and write SelectedItem back. Task sources let async callbacks wait until the item lists arrive
 * or the first size change occurs, while two flags mark writes made by the control itself so the
 * changed callbacks skip them. _prevTabbedItem remembers the item to put back on the toolbar.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using Loyalty.Mobile.Views.Enums;
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Loyalty.Mobile.Views.Extensions;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OptionalCutomToolbar : DisposableView
	{
		/// <summary>
		/// Completed by the first SizeChanged event. IsToolbarVisiblePropertyChanged awaits it so
		/// its height animations start from laid-out sizes.
		/// </summary>
		private readonly TaskCompletionSource<bool> _childrenAreAllocatedTaskSource = new TaskCompletionSource<bool>();
		/// <summary>
		/// Completed the first time MandatoryItems becomes non-null. SelectedItemPropertyChanged
		/// awaits it before scanning that list, so a selection that arrives before the list waits
		/// instead of enumerating null.
		/// </summary>
		private readonly TaskCompletionSource<bool> _mandatoryItemsInitTaskCompletionSource = new TaskCompletionSource<bool>();
		private readonly TaskCompletionSource<bool> _optionalItemsInitTaskCompletionSource = new TaskCompletionSource<bool>();

		/// <summary>
		/// Set around writes of SelectedItem made by this control, so SelectedItemPropertyChanged
		/// still records the old item but does not push the value into CustomToolbar again.
		/// </summary>
		private bool _selectedItemIsChangingImplicitly;

		/// <summary>
		/// Panel state as last requested by this control. It changes before the panel animation
		/// starts, so code running right after a call already sees the new value.
		/// </summary>
		private bool _isToolbarExtensionVisible;
		/// <summary>
		/// Set around the write-back of IsToolbarExtensionVisibleProperty so that its changed
		/// callback does not start a second visibility change.
		/// </summary>
		private bool _isToolbarExtensionVisibilityChangingImplicitly;

		/// <summary>
		/// Item restored on CustomToolbar when the panel closes from a container tap or when
		/// SelectPreviouslySelectedItemCommand runs. It is null after an optional or unavailable
		/// item is chosen.
		/// </summary>
		private ITabbedItem _prevTabbedItem;

		public static readonly BindableProperty MandatoryItemsProperty = BindableProperty.Create(
			nameof(MandatoryItems), typeof(IEnumerable), typeof(OptionalCutomToolbar), null, BindingMode.OneWay, propertyChanged: MandatoryItemsPropertyChanged);
		private static void MandatoryItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is OptionalCutomToolbar bar && newValue != null)
			{
				// TrySetResult leaves later non-null values harmless. A null value leaves the task
				// pending.
				bar._mandatoryItemsInitTaskCompletionSource.TrySetResult(true);
			}
		}
		public IEnumerable MandatoryItems
		{
			get => (IEnumerable)GetValue(MandatoryItemsProperty);
			set => SetValue(MandatoryItemsProperty, value);
		}

		public static readonly BindableProperty OptionalItemsProperty = BindableProperty.Create(
			nameof(OptionalItems), typeof(IEnumerable), typeof(OptionalCutomToolbar), null, BindingMode.OneWay, propertyChanged: OptionalItemsPropertyChanged);
		private static void OptionalItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is OptionalCutomToolbar bar && newValue != null)
			{
				bar._optionalItemsInitTaskCompletionSource.TrySetResult(true);
			}
		}
		public IEnumerable OptionalItems
		{
			get => (IEnumerable)GetValue(OptionalItemsProperty);
			set => SetValue(OptionalItemsProperty, value);
		}

		public static readonly BindableProperty MandatoryItemTemplateProperty = BindableProperty.Create(
			nameof(MandatoryItemTemplate), typeof(DataTemplate), typeof(OptionalCutomToolbar));
		public DataTemplate MandatoryItemTemplate
		{
			get => (DataTemplate)GetValue(MandatoryItemTemplateProperty);
			set => SetValue(MandatoryItemTemplateProperty, value);
		}

		public static readonly BindableProperty OptionalItemTemplateProperty = BindableProperty.Create(
			nameof(OptionalItemTemplate), typeof(DataTemplate), typeof(OptionalCutomToolbar));
		public DataTemplate OptionalItemTemplate
		{
			get => (DataTemplate)GetValue(OptionalItemTemplateProperty);
			set => SetValue(OptionalItemTemplateProperty, value);
		}

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
			nameof(SelectedItem), typeof(object), typeof(OptionalCutomToolbar), null, propertyChanged: SelectedItemPropertyChanged, defaultBindingMode: BindingMode.OneWay);
		/// <summary>
		/// Records the old tabbed item first, even during implicit changes, then maps the new value
		/// onto CustomToolbar. A mandatory item passes through as is. Any other value is replaced
		/// by the mandatory item whose HasAssociatedType accepts its runtime type, so an optional
		/// item of type X highlights the mandatory item tied to X. With no match, the value itself
		/// is passed.
		/// </summary>
		private static async void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is OptionalCutomToolbar optionalCutomToolbarSelf))
				return;

			if (oldValue is ITabbedItem oldTabbedItem)
				optionalCutomToolbarSelf._prevTabbedItem = oldTabbedItem;

			if (optionalCutomToolbarSelf._selectedItemIsChangingImplicitly)
				return;

			if (!(optionalCutomToolbarSelf.Content.FindByName("CustomToolbar") is CustomToolbar customToolbar))
				return;


			//Get an instance of a mandatory item ccorresponding to
			//the associated type.
			if (newValue is IMandatoryTabbedItem)
			{
				customToolbar.SetValue(CustomToolbar.SelectedItemProperty, newValue);
			}
			else
			{
				IMandatoryTabbedItem foundMandatoryTabbedItem = null;

				if (newValue != null)
				{
					// Being async void, everything after this await runs later and nobody waits
					// for it.
					await optionalCutomToolbarSelf._mandatoryItemsInitTaskCompletionSource.Task;
					// There is no break, so when several mandatory items accept the type, the last
					// one in the list wins.
					foreach (var item in optionalCutomToolbarSelf.MandatoryItems)
					{
						if (item is IMandatoryTabbedItem mandatoryTabbedItem
							&& mandatoryTabbedItem.HasAssociatedType(newValue.GetType()))
						{
							foundMandatoryTabbedItem = mandatoryTabbedItem;
						}
					}
				}

				if (foundMandatoryTabbedItem != null)
					customToolbar.SetValue(CustomToolbar.SelectedItemProperty, foundMandatoryTabbedItem);
				else
					customToolbar.SetValue(CustomToolbar.SelectedItemProperty, newValue);
			}
		}
		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set
			{
				if (SelectedItemProperty.DefaultValue == null)
					return;

				SetValue(SelectedItemProperty, value);
			}
		}


		public static readonly BindableProperty IsToolbarExtensionVisibleProperty = BindableProperty.Create(
			nameof(IsToolbarExtensionVisible), typeof(bool?), typeof(OptionalCutomToolbar), null, propertyChanged: IsToolbarExtensionVisiblePropertyChanged, defaultBindingMode: BindingMode.OneWay);
		/// <summary>
		/// Only external writes of a bool reach SetToolbarExtensionVisibilityAsync. Null is
		/// ignored, and the control's own write-back is filtered out by the flag.
		/// </summary>
		private static async void IsToolbarExtensionVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is OptionalCutomToolbar optionalCutomToolbarSelf) ||
				optionalCutomToolbarSelf._isToolbarExtensionVisibilityChangingImplicitly ||
				!(newValue is bool newBoolValue))
				return;

			await optionalCutomToolbarSelf.SetToolbarExtensionVisibilityAsync(newBoolValue)
				.ConfigureAwait(false);
		}
		public bool? IsToolbarExtensionVisible
		{
			get => (bool?)GetValue(IsToolbarExtensionVisibleProperty);
			set => SetValue(IsToolbarExtensionVisibleProperty, value);
		}


		public static readonly BindableProperty IsToolbarVisibleProperty = BindableProperty.Create(
			nameof(IsToolbarVisible), typeof(bool?), typeof(OptionalCutomToolbar), null, propertyChanged: IsToolbarVisiblePropertyChanged, defaultBindingMode: BindingMode.OneWay);
		private static async void IsToolbarVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is OptionalCutomToolbar optionalCutomToolbarSelf) ||
				!(newValue is bool boolNewValue) ||
				!(optionalCutomToolbarSelf.Content.FindByName("CustomToolbar") is CustomToolbar customToolbar))
				return;

			//Skip the height animation if the view is not allocated yet.
			if (oldValue == null && boolNewValue == false)
			{
				customToolbar.HeightRequest = 0;
				return;
			}

			// Every change other than the initial hide waits for the first SizeChanged, so
			// customToolbar.Height is a laid-out value when the collapse animation starts from it.
			await optionalCutomToolbarSelf._childrenAreAllocatedTaskSource.Task;

			if (boolNewValue == false)
			{
				//Animate the CustomToolbar height to 0
				customToolbar.Animate("height_roll_in_animation",
					new Animation(x => customToolbar.HeightRequest = x, customToolbar.Height, 0), 16, 250);
			}
			else
			{
				// A value of -1 clears the fixed height so that Measure returns the natural
				// height, which is the end of the expand animation. For example, a natural height
				// of 56 animates HeightRequest from 0 to 56 over 250 ms in 16 ms steps.
				customToolbar.HeightRequest = -1;
				var measure = customToolbar.Measure(optionalCutomToolbarSelf.Width, optionalCutomToolbarSelf.Width);
				customToolbar.Animate("height_roll_out_animation",
					new Animation(x => customToolbar.HeightRequest = x, 0, measure.Request.Height), 16, 250);
			}
		}
		public bool? IsToolbarVisible
		{
			get => (bool?)GetValue(IsToolbarVisibleProperty);
			set => SetValue(IsToolbarVisibleProperty, value);
		}

		public static readonly BindableProperty SelectPreviouslySelectedItemCommandProperty =
			BindableProperty.Create(nameof(SelectPreviouslySelectedItemCommand), typeof(ICommand), typeof(OptionalCutomToolbar));
		public ICommand SelectPreviouslySelectedItemCommand
		{
			get => (ICommand)GetValue(SelectPreviouslySelectedItemCommandProperty);
			set => SetValue(SelectPreviouslySelectedItemCommandProperty, value);
		}

		public static readonly BindableProperty NavigatableViewProperty = BindableProperty.Create(
			nameof(NavigatableView), typeof(NavigatableView), typeof(OptionalCutomToolbar));
		public NavigatableView NavigatableView
		{
			get => (NavigatableView)GetValue(NavigatableViewProperty);
			set => SetValue(NavigatableViewProperty, value);
		}

		public static readonly BindableProperty UnavailableItemRequestTabbedItemProperty = BindableProperty.Create(
			nameof(UnavailableItemRequestTabbedItem), typeof(ITabbedItem), typeof(OptionalCutomToolbar));
		public ITabbedItem UnavailableItemRequestTabbedItem
		{
			get => (ITabbedItem)GetValue(UnavailableItemRequestTabbedItemProperty);
			set => SetValue(UnavailableItemRequestTabbedItemProperty, value);
		}
	
		public OptionalCutomToolbar()
		{
			InitializeComponent();
			SizeChanged += OptionalCutomToolbar_SizeChanged;

			// Puts _prevTabbedItem back on CustomToolbar directly, then sets SelectedItem without
			// the implicit flag, so SelectedItemPropertyChanged runs and maps the item again.
			SetValue(SelectPreviouslySelectedItemCommandProperty, new Command(() =>
			{
				//Select previous item
				if(Content.FindByName("CustomToolbar") is CustomToolbar toolbar)
					toolbar.SetValue(CustomToolbar.SelectedItemProperty, _prevTabbedItem);
				SetValue(SelectedItemProperty, _prevTabbedItem);
			}));
		}

		private void OptionalCutomToolbar_SizeChanged(object sender, EventArgs e)
		{
			// Runs once. It unsubscribes itself, adds the TapEffect to MotionActionGridView, then
			// releases everything waiting on the children task.
			SizeChanged -= OptionalCutomToolbar_SizeChanged;

			(Content.FindByName("MotionActionGridView") as MotionActionGrid)?.Effects.Add(new TapEffect());
			_childrenAreAllocatedTaskSource.TrySetResult(true);
		}



		/// <summary>
		/// A container item toggles the panel. Any other item closes the panel and becomes the
		/// selection, or is swapped for UnavailableItemRequestTabbedItem if it is unavailable.
		/// </summary>
		private async void CustomToolbar_ItemTapped(object sender, TappedToolbarItemEventArgs e)
		{
			if (Content.FindByName("ToolbarExtensionView") is ToolbarExtensionView toolbarExtensionView)
				toolbarExtensionView.DeselectAll();

			//If it's tapped on IContainerMandatoryTabbedItem
			//Animate ToolbarExtensionView opacity and shows it.
			//else hide components.
			if (e.TappedToolbarItem is IContainerMandatoryTabbedItem)
			{
				// A container tap while the panel is open closes it.
				if (_isToolbarExtensionVisible)
					MotionActionGridViewHide();
				else
				{
					var MotionActionGridView = Content.FindByName("MotionActionGridView") as MotionActionGrid;

					// Made visible before the fade in, because MotionActionGridViewHide sets
					// IsVisible to false in its last callback.
					MotionActionGridView.IsVisible = true;

					MotionActionGridView.ShiftOpacityTo(0, 0.5, 1, x => MotionActionGridView.Opacity = x, 250);
				}

				// Not awaited. When the state differs and ToolbarExtensionView is found, the
				// method flips _isToolbarExtensionVisible before its first await, so the checks
				// below already see the new state.
				SetToolbarExtensionVisibilityAsync(!_isToolbarExtensionVisible).SuppressWarning();

				//If press on the button to that hides ToolbarExtensionView, select null;
				//If show, cache previous selected item.
				if (!_isToolbarExtensionVisible
					&& sender is CustomToolbar customToolbar)
					customToolbar.SetValue(CustomToolbar.SelectedItemProperty, _prevTabbedItem);
				else if (_isToolbarExtensionVisible)
					_prevTabbedItem = SelectedItem as ITabbedItem;
			}
			else
			{
				MotionActionGridViewHide();

				// Awaited so that the panel has finished closing before the selection changes.
				await SetToolbarExtensionVisibilityAsync(false);

				if (!(e.TappedToolbarItem is ITabbedItem tabbedItem))
					return;

				// An unavailable item is never selected. UnavailableItemRequestTabbedItem is
				// selected in its place, and the tap does nothing when that property is unset.
				if (!tabbedItem.IsAvailable)
				{
					if (UnavailableItemRequestTabbedItem == null)
						return;

					// Cleared, so the command has nothing to restore after this substitution.
					_prevTabbedItem = null;
					SetOptionalTabbedAsSelected(UnavailableItemRequestTabbedItem);
				}
				else
				{
					_prevTabbedItem = tabbedItem;

					// The flag keeps SelectedItemPropertyChanged from writing back to
					// CustomToolbar, which raised this tap.
					_selectedItemIsChangingImplicitly = true;
					SetValue(SelectedItemProperty, tabbedItem);
					_selectedItemIsChangingImplicitly = false;
				}
			}
		}

		/// <summary>
		/// Tapping the grid closes the panel and clears its selection, but leaves SelectedItem
		/// unchanged.
		/// </summary>
		private async void TonedBackgroundGrid_OnPress(object sender, EventArgs e)
		{
			if (Content.FindByName("ToolbarExtensionView") is ToolbarExtensionView toolbarExtensionView)
				toolbarExtensionView.DeselectAll();

			MotionActionGridViewHide();

			await SetToolbarExtensionVisibilityAsync(false);
		}

		private async void ToolbarExtensionView_ItemTapped(object sender, TappedToolbarItemEventArgs e)
		{
			// An optional item replaces the whole selection. _prevTabbedItem is dropped and
			// CustomToolbar is cleared before the panel closes, then the item is set as
			// SelectedItem implicitly.
			_prevTabbedItem = null;

			if (Content.FindByName("CustomToolbar") is CustomToolbar customToolbar)
				customToolbar.SetValue(CustomToolbar.SelectedItemProperty, null);

			MotionActionGridViewHide();

			await SetToolbarExtensionVisibilityAsync(false);

			if (e.TappedToolbarItem is ITabbedItem item)
				SetOptionalTabbedAsSelected(item);
		}

		private void MotionActionGridViewHide()
		{
			// Starts an opacity animation on MotionActionGridView. Its last callback sets
			// IsVisible to false, so the grid stops being shown once the animation ends.
			var MotionActionGridView = Content.FindByName("MotionActionGridView") as MotionActionGrid;

			MotionActionGridView.ShiftOpacityTo(0.5, 0, 1, x => MotionActionGridView.Opacity = x, 250, null,
				() => MotionActionGridView.IsVisible = false);
		}

		private void SetOptionalTabbedAsSelected(ITabbedItem item)
		{
			// The flag stops SelectedItemPropertyChanged from mapping the item onto CustomToolbar,
			// which the callers have already cleared or left unchanged.
			_selectedItemIsChangingImplicitly = true;
			SetValue(SelectedItemProperty, item);
			_selectedItemIsChangingImplicitly = false;
		}

		private async Task SetToolbarExtensionVisibilityAsync(bool isVisible)
		{
			// Returns early when the state already matches or the panel is missing, so repeated
			// calls start no animation and leave the flags untouched.
			if (_isToolbarExtensionVisible == isVisible)
				return;

			if (!(Content.FindByName("ToolbarExtensionView") is ToolbarExtensionView toolbarExtensionView))
				return;

			_isToolbarExtensionVisible = isVisible;

			var toolbarExtensionViewShowingTask = toolbarExtensionView.SetVisibilityAsync(isVisible);

			// The panel animation task is handed to NavigatableView, when one is set, before it is
			// awaited here.
			NavigatableView?.AddUiISuspendTask(toolbarExtensionViewShowingTask);

			await toolbarExtensionViewShowingTask;

			// Written only after the animation finishes, so a bound IsToolbarExtensionVisible
			// changes once the panel has settled rather than when the change starts.
			_isToolbarExtensionVisibilityChangingImplicitly = true;
			SetValue(IsToolbarExtensionVisibleProperty, isVisible);
			_isToolbarExtensionVisibilityChangingImplicitly = false;
		}

		public override void Dispose()
		{
			// Child views are disposed and MotionActionGridView loses its binding, effects and
			// press handler first. Then this control's bindings are removed, and base.Dispose runs
			// last.
			if (GetTemplateChild("ToolbarExtensionView") is ToolbarExtensionView toolbarExtensionView)
				toolbarExtensionView.Dispose();

			if (GetTemplateChild("MotionActionGridView") is MotionActionGrid motionActionGridView)
			{
				motionActionGridView.RemoveBinding(VisualElement.BackgroundColorProperty);
				motionActionGridView.Effects.Clear();
				motionActionGridView.OnPress -= TonedBackgroundGrid_OnPress;
			}
			if (GetTemplateChild("CustomToolbar") is CustomToolbar customToolbar)
				customToolbar.Dispose();

			RemoveBinding(MandatoryItemsProperty);
			RemoveBinding(MandatoryItemTemplateProperty);
			RemoveBinding(OptionalItemsProperty);
			RemoveBinding(OptionalItemTemplateProperty);
			RemoveBinding(SelectedItemProperty);
			RemoveBinding(IsToolbarExtensionVisibleProperty);
			RemoveBinding(IsToolbarVisibleProperty);

			base.Dispose();
		}
	}
}
