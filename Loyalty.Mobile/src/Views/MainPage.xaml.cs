/*
 * Hosts an optional overlay view inside ContentGrid, publishes safe-area margins, commands and an
 * outline brush as bindable properties, and keeps the view model's toolbar visibility in step with
 * orientation. SetMainViewMode can append a card or push-notification view built from page
 * resources. ShowMainViewCommand later removes the last grid child, resets the MainViewModel to
 * the home chapter and disposes the removed view. The shared flag _isSizeAllocatedAcceptable
 * starts false, so OnSizeAllocated changes nothing until the Default mode or the command sets it.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

using Loyalty.Mobile.Views.Abstract;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Enums;
using System.Linq;

namespace Loyalty.Mobile.Views
{
    public partial class MainPage : ContentPage, ISafeAreaPage
    {
        #region Properties

        public static readonly BindableProperty SafeAreaBottomMarginProperty
            = BindableProperty.Create(
                nameof(SafeAreaBottomMargin),
                typeof(double),
                typeof(MainPage),
                default(object));

        public double SafeAreaBottomMargin
        {
            get => (double)GetValue(SafeAreaBottomMarginProperty);
            set => SetValue(SafeAreaBottomMarginProperty, value);
        }

        public static readonly BindableProperty SafeAreaTopMarginProperty
            = BindableProperty.Create(
                nameof(SafeAreaTopMargin),
                typeof(double),
                typeof(MainPage),
                default(object));

        public double SafeAreaTopMargin
        {
            get => (double)GetValue(SafeAreaTopMarginProperty);
            set => SetValue(SafeAreaTopMarginProperty, value);
        }

        public static readonly BindableProperty AppExitCommandProperty
            = BindableProperty.Create(
                nameof(AppExitCommand),
                typeof(ICommand),
                typeof(MainPage),
                default(object));

        public ICommand AppExitCommand
        {
            get => (ICommand)GetValue(AppExitCommandProperty);
            set => SetValue(AppExitCommandProperty, value);
        }

        public static readonly BindableProperty SelectedItemProperty
            = BindableProperty.Create(
                nameof(SelectedItem),
                typeof(object),
                typeof(MainPage),
                default(object));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        #endregion

        public static readonly BindableProperty ShowMainViewCommandProperty
            = BindableProperty.Create(
                nameof(ShowMainViewCommand),
                typeof(ICommand),
                typeof(MainPage),
                default(object));

        public ICommand ShowMainViewCommand
        {
            get { return (ICommand)GetValue(ShowMainViewCommandProperty); }
            set { SetValue(ShowMainViewCommandProperty, value); }
        }

        public static readonly BindableProperty FrameOutlineBrushProperty
            = BindableProperty.Create(
                nameof(FrameOutlineBrush), 
                typeof(Brush),
                typeof(MainPage),
                default(Brush));

        public Brush FrameOutlineBrush
        {
            get => (Brush)GetValue(FrameOutlineBrushProperty);
            set => SetValue(FrameOutlineBrushProperty, value);
        }

        /// <summary>
        /// Setting this color also builds a matching SolidColorBrush in FrameOutlineBrush through
        /// FrameOutlineColorPropertyChanged.
        /// </summary>
        public static readonly BindableProperty FrameOutlineColorProperty
         = BindableProperty.Create(
             nameof(FrameOutlineColor),
             typeof(Color),
             typeof(MainPage),
             default(object),
             BindingMode.OneWay,
             null,
             FrameOutlineColorPropertyChanged
         );

        /// <summary>
        /// Gates the toolbar logic in OnSizeAllocated, and nothing sets it back to false.
        /// </summary>
        private bool _isSizeAllocatedAcceptable;

        /// <summary>
        /// A new value that is not a Color leaves the current brush unchanged.
        /// </summary>
        private static void FrameOutlineColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bindable is MainPage mainPage) && (newValue is Color color))
            {
                mainPage.SetValue(FrameOutlineBrushProperty, new SolidColorBrush(color));
            }
        }

        public Color FrameOutlineColor
        {
            get => (Color)GetValue(FrameOutlineColorProperty);
            set => SetValue(FrameOutlineColorProperty, value);
        }

        public MainPage()
        {
            this.InitializeComponent();
            
            // Ties the color to the "FrameBackgroundColor" resource, so every change of that
            // resource flows on to FrameOutlineBrush.
            this.SetDynamicResource(FrameOutlineColorProperty, "FrameBackgroundColor");

            // OneTime reads the command once, when the binding context is applied, so a command
            // the view model replaces later is not seen here.
            this.SetBinding(MainPage.AppExitCommandProperty, new Binding("AppExitCommand", BindingMode.OneTime));
            this.SetBinding(MainPage.SelectedItemProperty, new Binding("SelectedItem", BindingMode.TwoWay));

            // The last grid child is where SetMainViewMode appends its views. If the grid has no
            // children, nothing is removed.
            this.ShowMainViewCommand = new Command(async (x) => 
            {
                var removedControl = this.ContentGrid.Children.LastOrDefault();
                if (removedControl != null)
                {
                    this.ContentGrid.Children.Remove(removedControl);
                }

                // The flag is set before the reset, so size allocations from then on update the
                // toolbar.
                this._isSizeAllocatedAcceptable = true;

                if (this.BindingContext is MainViewModel viewModel)
                {
                    viewModel.IsToolbarVisible = true;
                    viewModel.SetChapter<HomeTabbedViewModel>(null);
                    // The removed view is disposed only after the reset has completed.
                    await viewModel.ResetAsync().ConfigureAwait(false);
                }

                // Only these two view types are disposed, and any other removed child is just
                // detached.
                if (removedControl is PushNotificationView pushNotificationView)
                {
                    pushNotificationView.Dispose();
                }
                else if (removedControl is MainCardView mainCardView)
                {
                    mainCardView.Dispose();
                }
            });
        }

        /// <summary>
        /// Both setters write through the bindable properties, so XAML bound to the margins picks
        /// up the new values.
        /// </summary>
        public void SetSafeAreaTopMargin(double value) 
            => this.SetValue(MainPage.SafeAreaTopMarginProperty, value);

        public void SetSafeAreaBottomMargin(double value) 
            => this.SetValue(MainPage.SafeAreaBottomMarginProperty, value);

        #region Protected Overriden Methods
        
        /// <summary>
        /// Example: 800×400 is landscape and hides the toolbar, while 400×800 shows it. Equal width
        /// and height fall to the else branch, so the toolbar is shown.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (this._isSizeAllocatedAcceptable
                && this.BindingContext is MainViewModel viewModel)
            {
                if (width > height)
                {
                    viewModel.IsToolbarVisible = false;
                }
                else
                {
                    viewModel.IsToolbarVisible = true;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // When no command is bound, the press is still consumed and nothing happens.
            this.AppExitCommand?.Execute(null);

            // true will not close application
            return true;
        }

        #endregion

        /// <summary>
        /// Each call creates a fresh view from the DataTemplate and appends it, so two calls leave
        /// two views in the grid. Default and any other value create no view.
        /// </summary>
        public void SetMainViewMode(MainViewType mainViewType) 
        {
            View view = mainViewType switch
            {
                MainViewType.MainCard => (View)((DataTemplate)this.Resources["MainCardViewTemplate"]).CreateContent(),
                MainViewType.Push => (View)((DataTemplate)this.Resources["PushNotificationViewTemplate"]).CreateContent(),
                _ => null,
            };

            if (view != null)
            {
                // Row 0 places the view over whatever else sits in that row of ContentGrid.
                Grid.SetRow(view, 0);

                this.ContentGrid.Children.Add(view);
            }

            // Only Default turns on orientation handling here. The MainCard and Push modes wait
            // for ShowMainViewCommand to do it.
            if (mainViewType.Equals(MainViewType.Default))
            {
                this._isSizeAllocatedAcceptable = true;
            }
        }
	}
}
