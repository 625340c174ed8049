/*
 * Code-behind for a page that switches between a store collection view and a store location view,
 * and coordinates a tappable list of store filters, a draggable location picker and a tinted
 * overlay. The constructor binds its bindable properties to paths under AssociatedViewModel. Their
 * change callbacks drive the animations and the row highlighting, and drag and tap events write
 * values back through SetValue. A TaskCompletionSource and a flag link the picker's hide event to
 * PickerSelectCommand, so the selected position item's command runs only after the picker has
 * hidden. Dispose releases child views, gestures, triggers and bindings before calling the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Enums;
using Loyalty.Mobile.Views.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ListView = Xamarin.Forms.ListView;
using VisualElement = Xamarin.Forms.VisualElement;
using View = Xamarin.Forms.View;
using Color = Xamarin.Forms.Color;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationView : DisposableView
    {
        public System.Windows.Input.ICommand ClearFilterParameterCommand
        {
            get => (ICommand) GetValue(ClearFilterParameterCommandProperty);
            set => SetValue(ClearFilterParameterCommandProperty, value);
        }

        public System.Windows.Input.ICommand StoreFilterItemCancelCommand
        {
            get => (ICommand) GetValue(StoreFilterItemCancelCommandProperty);
            set => SetValue(StoreFilterItemCancelCommandProperty, value);
        }

        /// <summary>
        /// Forwards a selection made in the view model to ExplicitlySelectStoreFilterItem, so the
        /// matching filter row is highlighted. A null value clears the current highlight.
        /// </summary>
        private static void SelectedStoreFilterItemPropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (!(bindable is LocationView view))
            {
                return;
            }

            view.ExplicitlySelectStoreFilterItem(newValue as IStoreFilterItem);
        }

        public IStoreFilterItem SelectedStoreFilterItem
        {
            get => (IStoreFilterItem) GetValue(SelectedStoreFilterItemProperty);
            set => SetValue(SelectedStoreFilterItemProperty, value);
        }

        /// <summary>
        /// Picks the content view from the runtime type of the new chapter. A chapter that is
        /// neither type leaves both content views unchanged.
        /// </summary>
        public static void CurrentChapterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LocationView view))
            {
                return;
            }

            if (newValue is StoreCollectionViewModel)
            {
                view.SelectCollectionChapter();
                return;
            }

            if (newValue is StoreLocationViewModel)
            {
                view.SelectLocationChapter();
            }
        }

        public IChapter CurrentChapter
        {
            get => (IChapter) GetValue(CurrentChapterProperty);
            set => SetValue(CurrentChapterProperty, value);
        }

        private static void IsVisibleDetailStorePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (!(bindable is LocationView view ) || !(newValue is bool isVisible))
            {
                return;
            }

            // While the filter is open, the overlay belongs to the filter, so a change in
            // store-details visibility must neither hide it nor fade it in again.
            if (view.IsStoreFilterVisible)
            {
                return;
            }

            view.SetTonnedBackgroundVisibility(view, isVisible);
        }

        public bool AreStoreDetailsVisible
        {
            get => (bool) GetValue(AreStoreDetailsVisibleProperty);
            set => SetValue(AreStoreDetailsVisibleProperty, value);
        }

        /// <summary>
        /// Clearing AreStoreDetailsVisible here runs the details callback first. When the filter is
        /// being shown, that callback sees IsStoreFilterVisible already true and returns, so only
        /// the call below drives the overlay.
        /// </summary>
        private static void IsStoreFilterVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (!(bindable is LocationView view) || !(newValue is bool isVisible))
            {
                return;
            }

            view.AreStoreDetailsVisible = false;
            view.SetTonnedBackgroundVisibility(view, isVisible);
        }

        public bool IsStoreFilterVisible
        {
            get => (bool) GetValue(IsStoreFilterVisibleProperty);
            set => SetValue(IsStoreFilterVisibleProperty, value);
        }

        private static void IsPickerVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            // Only the change to hidden is handled here. Hiding the filter view when the picker
            // appears is done by DraggableLocationPicker_OnShow.
            if (!(bindable is LocationView view) || !(newValue is bool isVisible) || isVisible)
            {
                return;
            }

            // Makes the filter view visible again before it is slid back, because the picker's
            // show animation hid it.
            view._locationFilteView.IsVisible = true;

            var factor = view.GetFactor();

            // Visible part of the picker is its height minus its signed offset. Example with
            // factor 1, picker height 300, TranslationY 100 and filter height 400:
            // viewTranslationY = 300 - 100 = 200, and endTranslationY = 1 * (400 - 200) = 200.
            var viewTranslationY = (view._locationPickerView.Height - factor * view._locationPickerView.TranslationY);
            var endTranslationY = factor * (view._locationFilteView.Height - viewTranslationY);

            view._locationFilteView.ShiftTranslationTo(endTranslationY, 2 * factor,
                x =>
                {
                    view._locationFilteView.TranslationY = x;
                });
        }

        public bool IsPickerVisible
        {
            get => (bool) GetValue(IsPickerVisibleProperty);
            set => SetValue(IsPickerVisibleProperty, value);
        }

        public Color DynamicTonnedBackgroundColor
        {
            get => (Color) GetValue(DynamicTonnedBackgroundColorProperty);
            set => SetValue(DynamicTonnedBackgroundColorProperty, value);
        }

        /// <summary>
        /// Filter row currently in the "Selected" visual state, or null when no row is selected.
        /// </summary>
        private View _selectedStoreFilterView;
        /// <summary>
        /// Puts the selected row back to "Normal" and forgets it. Dispose sets this to null so
        /// later resets do nothing.
        /// </summary>
        private Action _selectedStoreFilterResetAction;
        private MotionActionGrid _tonedBackgroundGrid;

        private View _locationPickerView;

        private View _storeDataView;

        private View _locationFilteView;
        public ICommand PickerSelectCommand { get; }

        public LocationView()
        {
            // Sets the implicit flag first so the picker's hide handler skips the cancel command,
            // then hides the picker. It awaits the hide only if a task source exists; a source
            // left completed by an earlier hide lets the await return at once.
            PickerSelectCommand = new Command(async x =>
            {
                _isPickerVisibleChangingImplicitly = true;
                
                SetValue(IsPickerVisibleProperty, false);
                
                if (_positionPickerIsHiddenTaskSource != null)
                {
                    await _positionPickerIsHiddenTaskSource.Task;
                }

                if (!(SelectedStoreFilterItem is IPositionStoreFilterItem))
                {
                    return;
                }
                
                if (SelectedStoreFilterItem is IPositionStoreFilterItem selectedFilterItem)
                {
                    // Passes the command parameter through to the item's own SelectCommand.
                    selectedFilterItem.SelectCommand?.Execute(x);
                }
                
                // Clearing the selection runs SelectedStoreFilterItemPropertyChanged with null,
                // which removes the row highlight.
                SetValue(SelectedStoreFilterItemProperty, null);
            });
            
            _selectedStoreFilterResetAction = () =>
            {
                if (_selectedStoreFilterView != null)
                {
                    VisualStateManager.GoToState(_selectedStoreFilterView, "Normal");
                }

                _selectedStoreFilterView = null;
            };

            // Keeps the overlay colour in step with the "TonnedBackgroundColor" resource,
            // including later changes to that resource.
            SetDynamicResource(DynamicTonnedBackgroundColorProperty, "TonnedBackgroundColor");
            
            InitializeComponent();

            // Each path goes through AssociatedViewModel, so it is resolved against this page's
            // binding context.
            SetBinding(IsPickerVisibleProperty, new Binding("AssociatedViewModel.SelectedStoreFilterItem.IsPickerVisible"));
            SetBinding(AreStoreDetailsVisibleProperty, new Binding("AssociatedViewModel.AreStoreDetailsVisible"));
            SetBinding(IsStoreFilterVisibleProperty, new Binding("AssociatedViewModel.IsStoreFilterVisible"));
            // OneWayToSource: the command held by this view is written to the view model property,
            // never read from it.
            SetBinding(StoreFilterItemCancelCommandProperty,
                new Binding("AssociatedViewModel.StoreFilterItemCancelCommand", BindingMode.OneWayToSource));

            SetBinding(CurrentChapterProperty, new Binding("AssociatedViewModel.CurrentChapter"));

            SetBinding(SelectedStoreFilterItemProperty, new Binding("AssociatedViewModel.SelectedStoreFilterItem"));
            
            RootGrid.SizeChanged += LocationView_SizeChanged;
        }

        /// <summary>
        /// Showing makes the overlay visible and then animates its opacity between 0 and 0.5.
        /// Hiding clears IsVisible only in the completion callback, so the overlay stays on screen
        /// while it fades out.
        /// </summary>
        private void SetTonnedBackgroundVisibility(LocationView view, bool isVisible)
        {
            if (isVisible)
            {
                view._tonedBackgroundGrid.IsVisible = true;
                view._tonedBackgroundGrid.ShiftOpacityTo(0, 0.5,1, x =>
                {
                    view._tonedBackgroundGrid.Opacity = x;
                });
            }
            else
            {
                view._tonedBackgroundGrid.ShiftOpacityTo(0.5, 0d,1, x =>
                {
                    view._tonedBackgroundGrid.Opacity = x;
                }, 250, null, () =>
                {
                    view._tonedBackgroundGrid.IsVisible = false;
                });
            }
        }

        /// <summary>
        /// Puts every row of StoreFilterStackLayout into "Normal", except selectingView, which is
        /// matched by reference. A null selectingView resets all rows. Nothing happens if the
        /// layout is not found.
        /// </summary>
        private void DeselectViewItems(View selectingView)
        {
            if (!(_locationFilteView.FindByName("StoreFilterStackLayout") is StackLayout storeFilterStackLayout))
            {
                return;
            }

            (selectingView == null
                    ? storeFilterStackLayout.Children.ToList()
                    : storeFilterStackLayout.Children.Except(new List<View>
                    {
                        selectingView
                    }).ToList())
                .ForEach(x => { VisualStateManager.GoToState(x, "Normal"); });
        }

        private void StoreInfoStakLayout_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Tapping the filter menu item clears any highlighted filter row.
        /// </summary>
        private void FilterMenuItem_Tapped(object sender, EventArgs e)
        {
            DeselectStoreFilters();
        }

        /// <summary>
        /// The toolbar item does the same as the filter menu item.
        /// </summary>
        private void CustomToolbarItem_Tapped(object sender, EventArgs e)
        {
            DeselectStoreFilters();
        }

        /// <summary>
        /// Does nothing when no row is selected. Otherwise it resets the selected row and then
        /// every other row.
        /// </summary>
        private void DeselectStoreFilters()
        {
            if (_selectedStoreFilterView == null)
            {
                return;
            }

            _selectedStoreFilterResetAction?.Invoke();
            DeselectViewItems(null);
        }

        /// <summary>
        /// Finds the row whose BindingContext is the same object as the item. Null is treated as a
        /// tap on the current row, which toggles that row off; if no row is selected, the tap
        /// handler returns at once because null is not a View.
        /// </summary>
        private void ExplicitlySelectStoreFilterItem(IStoreFilterItem storeFilterItem)
        {
            if (storeFilterItem == null)
            {
                StoreFilterItem_Tapped(_selectedStoreFilterView, EventArgs.Empty);
                return;
            }

            if (!(_locationFilteView.FindByName("StoreFilterStackLayout") is StackLayout storeFilterStackLayout))
            {
                return;
            }

            // If no row carries this item, the highlight is left unchanged.
            var view = storeFilterStackLayout.Children.FirstOrDefault(x => x.BindingContext == storeFilterItem);
            if (view == null)
            {
                return;
            }

            StoreFilterItem_Tapped(view, EventArgs.Empty);
        }

        /// <summary>
        /// Toggle: tapping the selected row resets it, and tapping any other row selects it and
        /// resets the rest.
        /// </summary>
        private void StoreFilterItem_Tapped(object sender, EventArgs e)
        {
            if (!(sender is View view))
            {
                return;
            }

            if (view == _selectedStoreFilterView)
            {
                _selectedStoreFilterResetAction?.Invoke();
                _selectedStoreFilterView = null;
                return;
            }

            // The field is assigned before DeselectViewItems runs, so the new row is left out of
            // the reset.
            _selectedStoreFilterView = view;

            DeselectViewItems(_selectedStoreFilterView);

            VisualStateManager.GoToState(_selectedStoreFilterView, "Selected");
        }

        /// <summary>
        /// Collection chapter: the collection view is fully opaque and takes input, and the
        /// location view is transparent and passes input through. Both views stay in the tree.
        /// </summary>
        private void SelectCollectionChapter()
        {
            UpdateStoreCollectionContentView(1, false, 0, true);
        }

        /// <summary>
        /// Location chapter is the exact reverse of the collection chapter.
        /// </summary>
        private void SelectLocationChapter()
        {
            UpdateStoreCollectionContentView(0, true, 1, false);
        }

        private void UpdateStoreCollectionContentView(int collectionOpacity = 1,
            bool collectionInputTransparent = false, int locationOpacity = 0,
            bool locationInputTransparent = true)
        {
            StoreCollectionContentView.Opacity = collectionOpacity;
            StoreCollectionContentView.InputTransparent = collectionInputTransparent;
            StoreLocationContentView.Opacity = locationOpacity;
            StoreLocationContentView.InputTransparent = locationInputTransparent;
        }

        /// <summary>
        /// Unsubscribes itself, so the body runs once, on the first item that appears. After 300 ms
        /// it builds the location content from the "StoreLocationTemplate" resource, but only if no
        /// content exists yet. The location content is therefore created only after the collection
        /// list has started showing items.
        /// </summary>
        private async void CollectionStoreListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (!(sender is ListView listView))
            {
                return;
            }

            listView.ItemAppearing -= CollectionStoreListView_ItemAppearing;

            await Task.Delay(300);

            if (StoreLocationContentView.Content == null)
            {
                if (Resources["StoreLocationTemplate"] is DataTemplate dataTemplate)
                {
                    if (dataTemplate.CreateContent() is View content)
                    {
                        StoreLocationContentView.Content = content;
                    }
                }
            }
        }

        /// <summary>
        /// A tap on the overlay runs the cancel command and then closes both the filter and the
        /// store details.
        /// </summary>
        private void TonedBackgroundVGrid_OnPress(object sender, EventArgs e)
        {
            StoreFilterItemCancelCommand?.Execute(null);
            SetValue(IsStoreFilterVisibleProperty, false);
            SetValue(AreStoreDetailsVisibleProperty, false);
        }

        /// <summary>
        /// Created again on every picker show and completed on hide. PickerSelectCommand awaits it.
        /// </summary>
        private TaskCompletionSource<bool> _positionPickerIsHiddenTaskSource;

        /// <summary>
        /// True only while PickerSelectCommand is hiding the picker. DraggableLocationPicker_OnHide
        /// reads it and then resets it.
        /// </summary>
        private bool _isPickerVisibleChangingImplicitly;
        
        /// <summary>
        /// Slides the filter view from its current offset to its height times the factor, and hides
        /// it when the slide finishes. Example: with factor -1 and height 400, the target offset is
        /// -400.
        /// </summary>
        private void DraggableLocationPicker_OnShow(object sender, EventArgs e)
        {

            _positionPickerIsHiddenTaskSource = new TaskCompletionSource<bool>();

            _locationFilteView.ShiftTranslationTo(
                _locationFilteView.TranslationY, GetFactor() * _locationFilteView.Height, x =>
                {
                    _locationFilteView.TranslationY = x;
                }, 250, null,(d, b) =>
                {
                    _locationFilteView.IsVisible = false;
                });
        }

        private void DraggableLocationPicker_OnHide(object sender, EventArgs e)
        {
            // TrySetResult lets a repeated hide pass without throwing on a source that is already
            // completed.
            _positionPickerIsHiddenTaskSource?.TrySetResult(true);
            
            // Only a hide the user caused runs the cancel command. A hide caused by
            // PickerSelectCommand does not.
            if (!_isPickerVisibleChangingImplicitly)
            {
                StoreFilterItemCancelCommand?.Execute(null);
            }

            _isPickerVisibleChangingImplicitly = false;
        }
        
        /// <summary>
        /// Dragging the filter open goes through SetValue, so IsStoreFilterVisiblePropertyChanged
        /// runs as for a bound change.
        /// </summary>
        private void DraggableStoreFilterView_OnShow(object sender, EventArgs e)
        {
            SetValue(IsStoreFilterVisibleProperty, true);
        }

        private void DraggableStoreFilterView_OnHide(object sender, EventArgs e)
        {
            SetValue(IsStoreFilterVisibleProperty, false);
        }

        /// <summary>
        /// Sign applied to filter translations. It is -1 only when the filter view is a FlyoutView
        /// whose SnapType is not Down, and 1 in every other case, including a view that is not a
        /// FlyoutView.
        /// </summary>
        private int GetFactor()
        {
            if (!(_locationFilteView is FlyoutView flyoutView))
            {
                return 1;
            }

            if (!flyoutView.SnapType.Equals(SnapType.Down))
            {
                return -1;
            }

            return 1;
        }

        public override void Dispose()
        {
            // Cleared first, so any later reset call does nothing to views that are being
            // released.
            _selectedStoreFilterResetAction = null;
            
            CustomToolbar.Dispose();

            if (_locationFilteView != null)
            {
                (_locationFilteView.FindByName<ModernPicker>("ModernPicker"))?.Dispose();
            }

            if (_locationPickerView != null)
            {
                (_locationPickerView.FindByName<StackLayout>("CloseSignStackLayout"))?.GestureRecognizers
                    .Clear();
                (_locationPickerView.FindByName<ModernPicker>("ModernPicker"))?.Dispose();
                (_locationPickerView.FindByName<ActionButton>("ActionButton"))?.Dispose();
            }
            
            // Disposes only content that actually became a CustomMap. If the location content was
            // never created, nothing happens here.
            if (StoreLocationContentView.Content is CustomMap map)
            {
                map.Dispose();
            }

            if (SplashContentView.Content is ModernEmptySplashView renderView)
            {
                renderView.Triggers.Clear();
                renderView.Dispose();
            }

            (_storeDataView as DisposableView)?.Dispose();
            (_locationFilteView as DisposableView)?.Dispose();
            (_locationPickerView as DisposableView)?.Dispose();
            
            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();

            // Detaches the overlay's background binding, effects and press handler, if the overlay
            // exists.
            if (_tonedBackgroundGrid != null)
            {
                _tonedBackgroundGrid.RemoveBinding(BackgroundColorProperty);
                _tonedBackgroundGrid.Effects.Clear();
                _tonedBackgroundGrid.OnPress -= TonedBackgroundVGrid_OnPress;
            }
            
            // Every direct child of the root grid loses its triggers and is disposed if it is a
            // DisposableView. If RootGrid is null this step is skipped.
            RootGrid?.Children.ToList().ForEach(x =>
            {
                x.Triggers.Clear();
                (x as DisposableView)?.Dispose();
            });
            
            // Both visibility properties are set to false before their bindings are removed, and
            // their change callbacks run as on any other change.
            SetValue(AreStoreDetailsVisibleProperty, false);
            SetValue(IsStoreFilterVisibleProperty, false);

            RemoveBinding(DynamicTonnedBackgroundColorProperty);
            RemoveBinding(AreStoreDetailsVisibleProperty);
            RemoveBinding(IsStoreFilterVisibleProperty);
            RemoveBinding(ClearFilterParameterCommandProperty);
            RemoveBinding(StoreFilterItemCancelCommandProperty);
            RemoveBinding(SelectedStoreFilterItemProperty);
            RemoveBinding(CurrentChapterProperty);
            RemoveBinding(IsPickerVisibleProperty);
            
            base.Dispose();
        }
    }
}
