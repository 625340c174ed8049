/*
 * Declares the bindable properties of a store-location view and builds its layout once it is first
 * sized. When the root grid first reports a size, the store list, splash, tinted overlay, filter,
 * picker and store-detail views are created from resource templates one by one. Most properties
 * notify change handlers in the class's other part. Picking a position item first hides the
 * picker, waits for a pending hide task if one exists, and only then runs the item's command and
 * clears the selection.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{

    public partial class LocationView : DisposableView
    {

        #region -- Public static bindable properties --

        public static readonly BindableProperty ClearFilterParameterCommandProperty = BindableProperty.Create(nameof(ClearFilterParameterCommand), typeof(ICommand), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty StoreFilterItemCancelCommandProperty = BindableProperty.Create(nameof(StoreFilterItemCancelCommand), typeof(ICommand), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Two-way, so clearing the selection inside the view also reaches the bound view model,
        /// and every change runs SelectedStoreFilterItemPropertyChanged.
        /// </summary>
        public static readonly BindableProperty SelectedStoreFilterItemProperty = BindableProperty.Create(nameof(SelectedStoreFilterItem), typeof(IStoreFilterItem), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: SelectedStoreFilterItemPropertyChanged);

        public static readonly BindableProperty CurrentChapterProperty = BindableProperty.Create(nameof(CurrentChapter), typeof(IChapter), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: CurrentChapterPropertyChanged);

        /// <summary>
        /// The bool properties start as false because no default value is given.
        /// </summary>
        public static readonly BindableProperty AreStoreDetailsVisibleProperty = BindableProperty.Create(nameof(AreStoreDetailsVisible), typeof(bool), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsVisibleDetailStorePropertyChanged);

        public static readonly BindableProperty IsStoreFilterVisibleProperty = BindableProperty.Create(nameof(IsStoreFilterVisible), typeof(bool), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsStoreFilterVisiblePropertyChanged);

        public static readonly BindableProperty IsPickerVisibleProperty = BindableProperty.Create(nameof(IsPickerVisible), typeof(bool), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsPickerVisiblePropertyChanged);

        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty = BindableProperty.Create(nameof(DynamicTonnedBackgroundColor), typeof(Color), typeof(LocationView), defaultBindingMode: BindingMode.TwoWay);

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// The picker is hidden before the selection is handled. If the selected item is null or
        /// not an IPositionStoreFilterItem, the method returns after hiding the picker and leaves
        /// the selection as it is.
        /// </summary>
        async void InvokeSelectActionWhenHiddenStoreFilterPicker(object x)
        {
            // The flag is set first because SetValue runs the IsPickerVisible change callback at
            // once when the value changes, so the flag is already true inside that callback.
            _isPickerVisibleChangingImplicitly = true;
            SetValue(IsPickerVisibleProperty, false);
            // With no task source, the method does not wait and goes straight on to handle the
            // selection.
            if (_positionPickerIsHiddenTaskSource != null)
            {
                await _positionPickerIsHiddenTaskSource.Task;
            }
            if (!(SelectedStoreFilterItem is IPositionStoreFilterItem positionStoreFilterItem))
            {
                return;
            }
            positionStoreFilterItem.SelectCommand?.Execute(x);
            // Clearing the selection runs SelectedStoreFilterItemPropertyChanged again, this time
            // with null.
            SetValue(SelectedStoreFilterItemProperty, null);
        }

        void DeselectStoreFilterView()
        {
            if (_selectedStoreFilterView != null)
            {
                VisualStateManager.GoToState(_selectedStoreFilterView, VisualStateManager.CommonStates.Normal);
            }
            // The field is cleared even when it was already null, so later calls have nothing left
            // to reset.
            _selectedStoreFilterView = null;
        }

        #endregion

        private async void LocationView_SizeChanged(object sender, EventArgs e)
        {
            // Unsubscribing first makes the build below run only once, on the first size change.
            RootGrid.SizeChanged -= LocationView_SizeChanged;
            // Each short delay returns control to the caller, so the remaining views are built in
            // later continuations instead of in one block.
            await Task.Delay(1);

            if (Resources["StoreCollectionTemplate"] is DataTemplate storeCollectionDataTemplate && storeCollectionDataTemplate.CreateContent() is View storeCollectionView)
            {
                StoreCollectionContentView.Content = storeCollectionView;

                if (storeCollectionView is ListView collectionListView)
                {
                    // Only a ListView gets the ItemAppearing handler; other template results are
                    // shown without it.
                    collectionListView.ItemAppearing += CollectionStoreListView_ItemAppearing;
                }
            }
            await Task.Delay(1);

            if (Resources["SplashTemplate"] is DataTemplate splashTemplate && splashTemplate.CreateContent() is View splashView)
            {
                SplashContentView.Content = splashView;

                if (splashView is ModernEmptySplashView splash)
                {
                    // The two-way binding keeps the host's visibility in step with the splash
                    // view's own IsVisible.
                    SplashContentView.SetBinding
                        (
                            IsVisibleProperty,
                            new Binding(nameof(splash.IsVisible), BindingMode.TwoWay, source: splash)
                        );
                }
            }
            await Task.Delay(1);

            // The overlay starts hidden. It spans rows 1 and 2 and takes its colour from
            // DynamicTonnedBackgroundColor.
            _tonedBackgroundGrid = new MotionActionGrid { IsVisible = false };
            _tonedBackgroundGrid.SetBinding(BackgroundColorProperty, (new Binding(nameof(DynamicTonnedBackgroundColor), BindingMode.TwoWay, source: this)));
            _tonedBackgroundGrid.Effects.Add(new TapEffect());
            _tonedBackgroundGrid.OnPress += TonedBackgroundVGrid_OnPress;
            Grid.SetRow(_tonedBackgroundGrid, 1);
            Grid.SetRowSpan(_tonedBackgroundGrid, 2);
            RootGrid.Children.Add(_tonedBackgroundGrid);
            await Task.Delay(1);

            if (Resources["FilterTemplate"] is DataTemplate filterTemplate)
            {
                // This direct cast throws if the template does not produce a View, unlike the
                // pattern checks used above.
                _locationFilteView = (View)filterTemplate.CreateContent();
                Grid.SetRow(_locationFilteView, 2);
                RootGrid.Children.Add(_locationFilteView);
            }
            await Task.Delay(1);

            if (Resources["LocationPickerTemplate"] is DataTemplate pickerTemplate)
            {
                _locationPickerView = (View)pickerTemplate.CreateContent();
                Grid.SetRow(_locationPickerView, 2);
                // The filter, picker and detail views share row 2. Grid children are drawn in
                // insertion order, so each view added later sits above the earlier ones.
                RootGrid.Children.Add(_locationPickerView);
            }
            await Task.Delay(1);

            if (Resources["StoreDataTemplate"] is DataTemplate storeDataTemplate)
            {
                _storeDataView = (View)storeDataTemplate.CreateContent();
                Grid.SetRow(_storeDataView, 2);
                RootGrid.Children.Add(_storeDataView);
            }
        }
    }
}
