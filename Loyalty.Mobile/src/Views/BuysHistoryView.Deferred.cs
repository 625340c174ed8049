#pragma warning disable 1591

namespace Loyalty.Mobile.Views {
    /// <summary>
    /// BuysHistoryView
    /// </summary>
    public partial class BuysHistoryView : global::Loyalty.Mobile.Views.DisposableView {

        /// <summary>
        /// Changes call BuysHistoryPropertyChanged. The month strip and the item collection both
        /// bind to this property.
        /// </summary>
        public static readonly global::Xamarin.Forms.BindableProperty BuysHistoryProperty = global::Xamarin.Forms.BindableProperty.Create("BuysHistory", typeof(global::System.Collections.Generic.IEnumerable<Loyalty.Mobile.ViewModels.BuysHistoryViewModels.BuysHistoryItemViewModel>), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, new global::Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate(BuysHistoryPropertyChanged), null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty SelectedMonthProperty = global::Xamarin.Forms.BindableProperty.Create("SelectedMonth", typeof(global::System.Nullable<System.DateTime>), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty DynamicTonnedBackgroundColorProperty = global::Xamarin.Forms.BindableProperty.Create("DynamicTonnedBackgroundColor", typeof(global::Xamarin.Forms.Color), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty IsDateRangeVisibleProperty = global::Xamarin.Forms.BindableProperty.Create("IsDateRangeVisible", typeof(bool), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, new global::Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate(IsDateRangeVisiblePropertyChanged), null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty IsDateChooserVisibleProperty = global::Xamarin.Forms.BindableProperty.Create("IsDateChooserVisible", typeof(bool), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, new global::Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate(IsDateChooserVisiblePropertyChanged), null, null, null);
        /// <summary>
        /// Set to true only at the end of LoadDeferredViews. The toolbar trigger binds to it, so
        /// the date-range button appears only once the deferred views exist.
        /// </summary>
        public static readonly global::Xamarin.Forms.BindableProperty IsToolbaDateRangeVisibleProperty = global::Xamarin.Forms.BindableProperty.Create("IsToolbaDateRangeVisible", typeof(bool), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty DynamicItemCommonBackgroundColorProperty = global::Xamarin.Forms.BindableProperty.Create("DynamicItemCommonBackgroundColor", typeof(global::Xamarin.Forms.Color), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, new global::Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate(DynamicItemCommonBackgroundColorPropertyChanged), null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty FrameOutlineBrushProperty = global::Xamarin.Forms.BindableProperty.Create("FrameOutlineBrush", typeof(global::Xamarin.Forms.Brush), typeof(BuysHistoryView), null, global::Xamarin.Forms.BindingMode.TwoWay, null, null, null, null, null);
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(BuysHistoryView));
            // Each name must exist in the loaded XAML with the type given here.
            View = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Loyalty.Mobile.Views.DisposableView>(this, "View");
            RootGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "RootGrid");
            TitleLabel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "TitleLabel");
            RemoveCalendarStackLayout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "RemoveCalendarStackLayout");
            DateFromToStackLayout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "DateFromToStackLayout");
            MainContentGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "MainContentGrid");
            ChaptersSwitch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Loyalty.Mobile.Views.SwitchView>(this, "ChaptersSwitch");
            MonthScrollView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView>(this, "MonthScrollView");
            MonthStackLayout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "MonthStackLayout");
            ContentScrollableCollectionView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>(this, "ContentScrollableCollectionView");
            ModernActivityIndicatorView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Loyalty.Mobile.Views.ModernActivityIndicatorView>(this, "ModernActivityIndicatorView");
        }

        /// <summary>
        /// Unhooking first keeps another size change from running View_SizeChanged again during the
        /// awaits below.
        /// </summary>
        private async void LoadDeferredViews() {
            SizeChanged -= View_SizeChanged;

            // A view is added only when a DataTemplate is found under this key.
            if (Resources["DateRangeCollectionDataTemplate"] is global::Xamarin.Forms.DataTemplate dateRangeCollectionTemplate) {
                _dateRangeCollectionView = (global::Xamarin.Forms.View)dateRangeCollectionTemplate.CreateContent();
                // MainContentGrid rows are Auto,10,25,3,*. Row 1 with span 4 covers rows 1 to 4,
                // so this view overlays the month strip and the items but not ChaptersSwitch in
                // row 0.
                global::Xamarin.Forms.Grid.SetRow(_dateRangeCollectionView, 1);
                global::Xamarin.Forms.Grid.SetRowSpan(_dateRangeCollectionView, 4);
                MainContentGrid.Children.Add(_dateRangeCollectionView);
            }

            // Each await resumes in a new continuation on the captured context. Views are
            // therefore added one step at a time, with the UI thread free in between.
            await global::System.Threading.Tasks.Task.Delay(1);

            // The grid starts hidden. Its colour is bound two-way to DynamicTonnedBackgroundColor
            // on this view.
            _tonedBackgroundGrid = new global::Loyalty.Mobile.Views.CustomViews.MotionActionGrid { IsVisible = false };
            _tonedBackgroundGrid.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Binding("DynamicTonnedBackgroundColor", global::Xamarin.Forms.BindingMode.TwoWay, null, null, null, this));
            _tonedBackgroundGrid.Effects.Add(new global::Loyalty.Mobile.Views.Effects.TapEffect());
            _tonedBackgroundGrid.OnPress += TonedBackgroundVGrid_OnPress;
            // Later children of a Grid draw on top. This layer covers the content, and the date
            // range and date chooser views added next draw above it.
            RootGrid.Children.Add(_tonedBackgroundGrid);

            await global::System.Threading.Tasks.Task.Delay(1);

            if (Resources["DateRangeDataTemplate"] is global::Xamarin.Forms.DataTemplate dateRangeTemplate) {
                _dateRangeView = (global::Xamarin.Forms.View)dateRangeTemplate.CreateContent();
                RootGrid.Children.Add(_dateRangeView);
            }

            await global::System.Threading.Tasks.Task.Delay(1);

            if (Resources["DateChooserDataTemplate"] is global::Xamarin.Forms.DataTemplate dateChooserTemplate) {
                _dateChooserView = (global::Xamarin.Forms.View)dateChooserTemplate.CreateContent();
                RootGrid.Children.Add(_dateChooserView);
            }

            // The toolbar button is shown only after the panels it opens have been created.
            SetValue(IsToolbaDateRangeVisibleProperty, true);
            // Subscribed last, so the handler never runs before the loading steps above have
            // finished.
            ContentScrollableCollectionView.Scrolled += ContentScrollableCollectionView_Scrolled;
        }
    }
}

#pragma warning restore 1591
