/*
 * A tappable image toggle that mirrors a store view model's favourite flag. The nullable IsToggled
 * property drives the picture: when it changes to true or false, its change callback copies
 * SelectedImageSource or UnselectedImageSource into ImageSource. A binding-context change, or an
 * outside call to ForceUpdateIsFavorite, brings IsToggled in line with StoreViewModel.IsFavorite.
 * A tap sets IsToggled to the inverse of that flag and then runs ToggleCommand. Dispose detaches
 * the property bindings before the base disposal.
 */
using Loyalty.Mobile.ViewModels.Stores;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomToggleButton : DisposableView
    {
        /// <summary>
        /// UnselectedImageSource and SelectedImageSource are the two candidate images. ImageSource
        /// holds whichever one is shown, and InitImageSource writes it.
        /// </summary>
        public static readonly BindableProperty UnselectedImageSourceProperty = BindableProperty.Create(
            nameof(UnselectedImageSource), typeof(ImageSource), typeof(CustomToggleButton), null, BindingMode.TwoWay
        );

        public static readonly BindableProperty SelectedImageSourceProperty = BindableProperty.Create(
            nameof(SelectedImageSource), typeof(ImageSource), typeof(CustomToggleButton), null, BindingMode.TwoWay
        );

        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            nameof(ImageSource), typeof(ImageSource), typeof(CustomToggleButton), null, BindingMode.TwoWay
        );

        /// <summary>
        /// Nullable, so the control can start with no state. Only a change to true or false reaches
        /// InitImageSource.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            nameof(IsToggled), typeof(bool?), typeof(CustomToggleButton), null, BindingMode.TwoWay, propertyChanged: IsToggledPropertyChanged
        );

        public static readonly BindableProperty ToggleCommandProperty = BindableProperty.Create(
            nameof(ToggleCommand), typeof(System.Windows.Input.ICommand), typeof(CustomToggleButton), null, BindingMode.TwoWay
        );

        public static readonly BindableProperty ToggleCommandParameterProperty = BindableProperty.Create(
            nameof(ToggleCommandParameter), typeof(Object), typeof(CustomToggleButton), null, BindingMode.TwoWay
        );

        public static readonly BindableProperty InsetPaddingProperty = BindableProperty.Create(
            nameof(InsetPadding), typeof(Thickness), typeof(CustomToggleButton), null, BindingMode.TwoWay
        );

        private static void IsToggledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A reset to null fails the bool pattern, so the image currently shown stays as it
            // was.
            if (!(bindable is CustomToggleButton ctb) || !(newValue is bool isToggled))
            {
                return;
            }

            ctb.InitImageSource(isToggled);
        }

        public bool? IsToggled
        {
            get { return (bool?)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public System.Windows.Input.ICommand ToggleCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ToggleCommandProperty); }
            set { SetValue(ToggleCommandProperty, value); }
        }

        public object ToggleCommandParameter
        {
            get => GetValue(ToggleCommandParameterProperty);
            set => SetValue(ToggleCommandParameterProperty, value);
        }

        public ImageSource UnselectedImageSource
        {
            get => (ImageSource)GetValue(UnselectedImageSourceProperty);
            set => SetValue(UnselectedImageSourceProperty, value);
        }

        public ImageSource SelectedImageSource
        {
            get => (ImageSource)GetValue(SelectedImageSourceProperty);
            set => SetValue(SelectedImageSourceProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Thickness InsetPadding
        {
            get => (Thickness)GetValue(InsetPaddingProperty);
            set => SetValue(InsetPaddingProperty, value);
        }

        public CustomToggleButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the bindings on these properties so the control stops tracking its sources before
        /// the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            RemoveBinding(UnselectedImageSourceProperty);
            RemoveBinding(SelectedImageSourceProperty);
            RemoveBinding(ImageSourceProperty);
            RemoveBinding(IsToggledProperty);
            RemoveBinding(ToggleCommandProperty);
            RemoveBinding(InsetPaddingProperty);
            base.Dispose();
        }

        public void ForceUpdateIsFavorite()
        {
            if (!(BindingContext is StoreViewModel vm))
            {
                return;
            }

            // Example: IsToggled null and vm.IsFavorite true differ, so setting true fires
            // IsToggledPropertyChanged, which shows SelectedImageSource.
            bool? isToggled = IsToggled;
            bool isFavorite = vm.IsFavorite;

            if (isToggled != isFavorite)
            {
                SetValue(IsToggledProperty, vm.IsFavorite);
            }
            else if (ImageSource == null)
            {
                InitImageSource(vm.IsFavorite);
            }
        }

        private void InitImageSource(bool isToggled)
        {
            SetValue(ImageSourceProperty, isToggled ? SelectedImageSource : UnselectedImageSource);
        }

        protected override void OnBindingContextChanged()
        {
            // Syncs after the base call, so BindingContext already holds the new view model.
            base.OnBindingContextChanged();

            ForceUpdateIsFavorite();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!(BindingContext is StoreViewModel bindingContext))
            {
                return;
            }

            // Flips the view model's flag rather than IsToggled, so the new state follows the
            // model even if the two were out of step.
            bool? nextStateValue = !bindingContext.IsFavorite;

            if (nextStateValue == null)
            {
                return;
            }

            // Updating IsToggled first swaps the image at once. The view model's IsFavorite is not
            // changed here.
            SetValue(IsToggledProperty, nextStateValue);

            var command = ToggleCommand;
            var commandParameter = ToggleCommandParameter;

            // With no command bound, a tap only changes the visual state.
            if (command != null)
            {
                command.Execute(commandParameter);
            }
        }
    }
}
