/*
 * Builds the button as a Frame around a horizontal row of leading content, a centred caption and a
 * 25 by 25 trailing image. Some bindable properties reach the inner views through bindings whose
 * source is the button itself (leading content, icon, icon visibility, corner radius). Others go
 * through property-changed callbacks that write into _caption or _frame. Frame taps go through
 * OnTapped, while icon taps raise ImageButtonTapped on a separate path, and Dispose removes the
 * command-related bindings before the base disposal.
 */
using System;
using System.Windows.Input;
using Loyalty.Mobile.Views.Args;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A rounded button with a caption, optional leading content and, with HasImageButton, a
    /// trailing icon that is a button of its own. A tap while IsActive executes Command with
    /// CommandParameter and raises Tapped; an inactive button is dimmed and ignores taps.
    /// </summary>
    public class ActionButton : DisposableView
    {
        /// <summary>
        /// Caption and Text share one callback, so the label shows Caption when it is not null and
        /// falls back to Text otherwise; setting either one re-evaluates both.
        /// </summary>
        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
            nameof(Caption), typeof(string), typeof(ActionButton), propertyChanged: CaptionPropertyChanged);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(ActionButton), propertyChanged: CaptionPropertyChanged);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(ActionButton));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(ActionButton));
        /// <summary>
        /// Defaults to true, and the callback runs only on a change, so the frame keeps its own
        /// starting opacity until the button is first made inactive (0.5) and then active again
        /// (1).
        /// </summary>
        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
            nameof(IsActive), typeof(bool), typeof(ActionButton), true,
            propertyChanged: (bindable, oldValue, newValue) => ((ActionButton)bindable)._frame.Opacity = (bool)newValue ? 1 : 0.5);
        /// <summary>
        /// The default of 5 reaches the frame through the CornerRadius binding set in the
        /// constructor.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(float), typeof(ActionButton), 5f);
        public static readonly BindableProperty TrailingIconImageSourceProperty = BindableProperty.Create(
            nameof(TrailingIconImageSource), typeof(ImageSource), typeof(ActionButton));
        /// <summary>
        /// Bound to the trailing image's IsVisible, so the icon is hidden unless this is set.
        /// </summary>
        public static readonly BindableProperty HasImageButtonProperty = BindableProperty.Create(
            nameof(HasImageButton), typeof(bool), typeof(ActionButton), false);
        /// <summary>
        /// Shown through a ContentView whose Content is bound to this property, so null leaves the
        /// leading slot empty.
        /// </summary>
        public static readonly BindableProperty LeadingFrameContentProperty = BindableProperty.Create(
            nameof(LeadingFrameContent), typeof(View), typeof(ActionButton));

        private readonly Frame _frame;
        private readonly Label _caption;

        public event EventHandler<ObjectSelectedEventArgs> Tapped;
        public event EventHandler<ObjectSelectedEventArgs> ImageButtonTapped;

        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public ImageSource TrailingIconImageSource { get => (ImageSource)GetValue(TrailingIconImageSourceProperty); set => SetValue(TrailingIconImageSourceProperty, value); }
        public bool HasImageButton { get => (bool)GetValue(HasImageButtonProperty); set => SetValue(HasImageButtonProperty, value); }
        public View LeadingFrameContent { get => (View)GetValue(LeadingFrameContentProperty); set => SetValue(LeadingFrameContentProperty, value); }

        public ActionButton()
        {
            var leading = new ContentView { VerticalOptions = LayoutOptions.Center };
            leading.SetBinding(ContentView.ContentProperty, new Binding(nameof(LeadingFrameContent), source: this));

            _caption = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // A dynamic resource, so the caption colour follows the "ButtonTextColor" entry and
            // changes when that resource is replaced.
            _caption.SetDynamicResource(Label.TextColorProperty, "ButtonTextColor");

            var trailing = new Image { VerticalOptions = LayoutOptions.Center, WidthRequest = 25, HeightRequest = 25 };
            trailing.SetBinding(Image.SourceProperty, new Binding(nameof(TrailingIconImageSource), source: this));
            trailing.SetBinding(IsVisibleProperty, new Binding(nameof(HasImageButton), source: this));
            // The icon tap neither checks IsActive nor executes Command; it only raises
            // ImageButtonTapped, passing CommandParameter as Selected.
            trailing.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => ImageButtonTapped?.Invoke(this, new ObjectSelectedEventArgs { Selected = CommandParameter }))
            });

            _frame = new Frame
            {
                Padding = new Thickness(15, 10),
                HasShadow = false,
                Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { leading, _caption, trailing } }
            };
            // The background likewise tracks the "SpecificColor" resource rather than a fixed
            // colour.
            _frame.SetDynamicResource(BackgroundColorProperty, "SpecificColor");
            _frame.SetBinding(Frame.CornerRadiusProperty, new Binding(nameof(CornerRadius), source: this));
            _frame.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
            Content = _frame;
        }

        private static void CaptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (ActionButton)bindable;
            button._caption.Text = button.Caption ?? button.Text;
        }

        private void OnTapped()
        {
            if (!IsActive)
                return;

            // Command runs only when CanExecute returns true. Tapped is raised either way, so a
            // button with no Command, or one whose command refuses, still reports the tap to
            // Tapped handlers.
            if (Command?.CanExecute(CommandParameter) == true)
                Command.Execute(CommandParameter);
            Tapped?.Invoke(this, new ObjectSelectedEventArgs { Selected = CommandParameter });
        }

        /// <summary>
        /// Removing the bindings for Command, CommandParameter and IsActive means later
        /// binding-context changes no longer update those three properties; the base disposal then
        /// follows.
        /// </summary>
        public override void Dispose()
        {
            RemoveBinding(CommandProperty);
            RemoveBinding(CommandParameterProperty);
            RemoveBinding(IsActiveProperty);
            base.Dispose();
        }
    }
}
