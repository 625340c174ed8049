/*
 * Builds a profile screen whose property rows are chosen by a template selector, and overlays a
 * date picker and an enum picker above a tinted backdrop that fades while either picker is shown.
 * Two bool bindable properties are bound two-way to the view model's picker visibility flags, and
 * their change callbacks fade the backdrop in or out. The backdrop and both picker views are
 * created once, after the root grid's first size change. Tapping the backdrop hides both pickers,
 * and Dispose detaches bindings, handlers and triggers and disposes child views.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.Views.Effects;
using Loyalty.Mobile.Views.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : DisposableView
    {
        #region fields

        /// <summary>
        /// The three overlay views stay null until RootGrid_SizeChanged creates them after the
        /// first layout.
        /// </summary>
        private View _enumPickerView;
        private View _datePickerView;
        private CustomViews.MotionActionGrid _tonedBackgroundGrid;

        #endregion

        #region bindableProperties

        /// <summary>
        /// Filled from the "TonnedBackgroundColor" dynamic resource in the constructor; the
        /// backdrop grid binds its BackgroundColor to this property.
        /// </summary>
        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty =
            BindableProperty.Create(nameof(DynamicTonnedBackgroundColor), typeof(Color), typeof(ProfileView));

        public Color DynamicTonnedBackgroundColor
        {
            get => (Color) GetValue(DynamicTonnedBackgroundColorProperty);
            set => SetValue(DynamicTonnedBackgroundColorProperty, value);
        }

        public static readonly BindableProperty IsDatePickerVisibleProperty =
            BindableProperty.Create(nameof(IsDatePickerVisible), typeof(bool), typeof(ProfileView),
                propertyChanged: IsDatePickerVisiblePropertyChanged);

        /// <summary>
        /// Passing true fades the backdrop in and passing false fades it out, so showing either
        /// picker tints the page behind it.
        /// </summary>
        private static void IsDatePickerVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ProfileView page && newValue is bool isVisible)
            {
                page.SetTonnedBackgroundVisibility(isVisible);
            }
        }

        public bool IsDatePickerVisible
        {
            get => (bool) GetValue(IsDatePickerVisibleProperty);
            set => SetValue(IsDatePickerVisibleProperty, value);
        }

        public static readonly BindableProperty IsEnumPickerVisibleProperty =
            BindableProperty.Create(nameof(IsEnumPickerVisible), typeof(bool),
                typeof(ProfileView),
                propertyChanged: IsEnumPickerVisiblePropertyChanged);

        private static void IsEnumPickerVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ProfileView page && newValue is bool isVisible)
            {
                page.SetTonnedBackgroundVisibility(isVisible);
            }
        }

        public bool IsEnumPickerVisible
        {
            get => (bool) GetValue(IsEnumPickerVisibleProperty);
            set => SetValue(IsEnumPickerVisibleProperty, value);
        }

        #endregion

        #region  consructors

        public ProfileView()
        {
            // These bindings are set before InitializeComponent. Their paths start at the
            // BindingContext, and TwoWay lets the view write false back to the view model when the
            // backdrop is tapped.
            SetDynamicResource(DynamicTonnedBackgroundColorProperty, "TonnedBackgroundColor");
            this.SetBinding(IsDatePickerVisibleProperty, "AssociatedViewModel.ChooseDateViewModel.IsVisible", BindingMode.TwoWay);
            this.SetBinding(IsEnumPickerVisibleProperty, "AssociatedViewModel.ChooseEnumViewModel.IsVisible", BindingMode.TwoWay);

            InitializeComponent();
            // Both chooser templates are stored in Resources here so that RootGrid_SizeChanged can
            // read them by key later.
            Resources.Add("EnumChooserDataTemplate", new DataTemplate(LoadDataTemplate));
            Resources.Add("DateChooserDataTemplate", new DataTemplate(new DateChooserTemplateFactory { root = this, parentValues = new object[] { this } }.LoadDataTemplate));
            // The selector must be declared in the XAML resources under this key; if it is missing
            // or has another type, the indexer or the cast throws.
            var selector = (Selectors.ProfilePropertyTemplateSelector) Resources["ProfilePropertyTemplateSelector"];
            selector.LabelTemplate = new DataTemplate(new LabelTemplateLoader().LoadDataTemplate);
            selector.IntegerTemplate = new DataTemplate(new IntegerTemplateFactory().LoadDataTemplate);
            selector.StringTemplate = CreateStringTemplate();
            selector.BoolTemplate = CreateBoolTemplate();
            selector.DateTemplate = new DataTemplate(new DateTemplateLoader().LoadDataTemplate);
            selector.EnumTemplate = new DataTemplate(new EnumDataTemplate().LoadDataTemplate);
            selector.DeleteAccountTemplate = CreateDeleteAccountTemplate();
            // Overlay construction waits for the root grid's first size change.
            RootGrid.SizeChanged += RootGrid_SizeChanged;
        }

        #endregion

        #region implementation

        /// <summary>
        /// The handler unsubscribes first, so it runs only once. Each one-millisecond delay gives
        /// control back between the three additions. The backdrop is added before the pickers, so
        /// the later grid children are drawn above it.
        /// </summary>
        private async void RootGrid_SizeChanged(object sender, EventArgs e)
        {
            RootGrid.SizeChanged -= RootGrid_SizeChanged;

            await Task.Delay(1);
            _tonedBackgroundGrid = new CustomViews.MotionActionGrid {IsVisible = false};
            // The binding source is this view, so the backdrop color follows
            // DynamicTonnedBackgroundColor and any change to the dynamic resource.
            _tonedBackgroundGrid.SetBinding(BackgroundColorProperty,
                new Binding(nameof(DynamicTonnedBackgroundColor), BindingMode.OneWay, null, null, null, this));
            _tonedBackgroundGrid.Effects.Add(new TapEffect());
            _tonedBackgroundGrid.OnPress += TonedBackgroundGrid_OnPress;
            RootGrid.Children.Add(_tonedBackgroundGrid);

            await Task.Delay(1);
            if (Resources["EnumChooserDataTemplate"] is DataTemplate enumChooserDataTemplate)
            {
                _enumPickerView = (View) enumChooserDataTemplate.CreateContent();
                RootGrid.Children.Add(_enumPickerView);
            }

            await Task.Delay(1);
            if (Resources["DateChooserDataTemplate"] is DataTemplate dateChooserDataTemplate)
            {
                _datePickerView = (View) dateChooserDataTemplate.CreateContent();
                RootGrid.Children.Add(_datePickerView);
            }
        }

        /// <summary>
        /// Each SetValue runs that property's changed callback, which starts the fade-out, and the
        /// two-way binding pushes false back to the matching view model flag.
        /// </summary>
        private void TonedBackgroundGrid_OnPress(object sender, EventArgs e)
        {
            SetValue(IsDatePickerVisibleProperty, false);
            SetValue(IsEnumPickerVisibleProperty, false);
        }

        /// <summary>
        /// IsVisible is set to true before the fade-in begins, and set to false only in the
        /// fade-out's finished callback, so the backdrop stays visible while it fades.
        /// </summary>
        private void SetTonnedBackgroundVisibility(bool isVisible)
        {
            if (isVisible)
            {
                _tonedBackgroundGrid.IsVisible = true;
                _tonedBackgroundGrid.ShiftOpacityTo(0, 0.5, 1, x => _tonedBackgroundGrid.Opacity = x, 250);
            }
            else
            {
                _tonedBackgroundGrid.ShiftOpacityTo(0.5, 0, 1, x => _tonedBackgroundGrid.Opacity = x, 250,
                    finished: () => _tonedBackgroundGrid.IsVisible = false);
            }
        }

        /// <summary>
        /// Forwards the show to the first ModernDatePicker inside the date picker's content. It
        /// does nothing if the picker view is not built yet, is not a ContentView, or has no such
        /// child.
        /// </summary>
        private void DraggableDateChooser_OnShow(object sender, EventArgs e)
        {
            if (!(_datePickerView is ContentView contentView)) return;

            var modernDatePicker = GetChild<ModernDatePicker>(contentView.Content);
            if (modernDatePicker == null) return;
            modernDatePicker.OnShow();
        }

        /// <summary>
        /// Same lookup as DraggableDateChooser_OnShow, forwarding the hide instead.
        /// </summary>
        private void DraggableDateChooser_OnHide(object sender, EventArgs e)
        {
            if (!(_datePickerView is ContentView contentView)) return;

            var modernDatePicker = GetChild<ModernDatePicker>(contentView.Content);
            if (modernDatePicker == null) return;
            modernDatePicker.OnHide();
        }

        /// <summary>
        /// Searches depth first. For a layout, each child is tested in order and then searched, and
        /// the first match wins. For example, in Grid &gt; StackLayout &gt; ModernDatePicker, the
        /// StackLayout does not match, so it is searched and the picker is returned. A layout root
        /// is searched only through its descendants and never returned itself.
        /// </summary>
        private T GetChild<T>(View rootView)
            where T : View
        {
            if (rootView is Layout layout)
            {
                foreach (View child in layout.Children)
                {
                    if (child is T view)
                    {
                        return view;
                    }

                    var get = GetChild<T>(child);
                    if (get != null)
                    {
                        return get;
                    }
                }
            }
            else if (rootView is T target)
            {
                return target;
            }

            // Returns null when nothing in the tree matches.
            return default;
        }

        #endregion

        #region dispose

        /// <summary>
        /// Removes the three view-level bindings before tearing down the children.
        /// </summary>
        public override void Dispose()
        {
            RemoveBinding(DynamicTonnedBackgroundColorProperty);
            RemoveBinding(IsDatePickerVisibleProperty);
            RemoveBinding(IsEnumPickerVisibleProperty);

            RootGrid.SizeChanged -= RootGrid_SizeChanged;
            // ToList takes a copy of the children, so the list being walked is not the live
            // collection. Every child loses its triggers, and any DisposableView child is
            // disposed.
            RootGrid.Children.ToList().ForEach(x =>
            {
                x.Triggers.Clear();
                if (x is DisposableView disposableView)
                {
                    disposableView.Dispose();
                }
            });

            CheckmarkStackLayout.Triggers.Clear();
            CheckmarkStackLayout.GestureRecognizers.Clear();

            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();

            ModernEmptySplashView.Triggers.Clear();
            ModernEmptySplashView.Dispose();

            // The backdrop exists only after the first size change, so it may still be null here.
            if (_tonedBackgroundGrid != null)
            {
                _tonedBackgroundGrid.RemoveBinding(BackgroundColorProperty);
                _tonedBackgroundGrid.Effects.Clear();
                _tonedBackgroundGrid.OnPress -= TonedBackgroundGrid_OnPress;
            }

            if (_datePickerView is DisposableView datePickerView)
            {
                datePickerView.Dispose();
            }

            if (_enumPickerView is DisposableView enumPickerView)
            {
                enumPickerView.Dispose();
            }

            // Base disposal runs last, after all child cleanup.
            base.Dispose();
        }

        #endregion
    }
}
