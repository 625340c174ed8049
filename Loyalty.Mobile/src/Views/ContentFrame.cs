/*
 * Holds no layout or drawing code of its own: it only declares bindable settings for corners,
 * border, shadow and a background colour, each with a CLR wrapper over GetValue and SetValue, so
 * XAML styles, bindings and code all write the same stored value for a renderer to read. With the
 * defaults the border has width 0 and a transparent colour, the shadow is black at opacity 1 with
 * radius and both X and Y at 0, and CommonBackgroundColor is transparent.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A content view with rounded corners, a border and a shadow, drawn by the platform renderer.
    /// </summary>
    public class ContentFrame : ContentView
    {
        /// <summary>
        /// Every numeric setting here is typed float with a default of 0f, except ShadowOpacity,
        /// which starts at 1f.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(float), typeof(ContentFrame), 0f);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            nameof(BorderWidth), typeof(float), typeof(ContentFrame), 0f);
        /// <summary>
        /// Transparent by default, so a non-zero BorderWidth alone shows nothing until a colour is
        /// also set.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor), typeof(Color), typeof(ContentFrame), Color.Transparent);
        public static readonly BindableProperty ShadowRadiusProperty = BindableProperty.Create(
            nameof(ShadowRadius), typeof(float), typeof(ContentFrame), 0f);
        public static readonly BindableProperty ShadowXProperty = BindableProperty.Create(
            nameof(ShadowX), typeof(float), typeof(ContentFrame), 0f);
        public static readonly BindableProperty ShadowYProperty = BindableProperty.Create(
            nameof(ShadowY), typeof(float), typeof(ContentFrame), 0f);
        /// <summary>
        /// Black by default; the shadow's strength comes from ShadowOpacity, which starts fully
        /// opaque at 1f.
        /// </summary>
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(
            nameof(ShadowColor), typeof(Color), typeof(ContentFrame), Color.Black);
        public static readonly BindableProperty ShadowOpacityProperty = BindableProperty.Create(
            nameof(ShadowOpacity), typeof(float), typeof(ContentFrame), 1f);
        /// <summary>
        /// Kept apart from the inherited BackgroundColor, so setting one does not change the other;
        /// it starts transparent.
        /// </summary>
        public static readonly BindableProperty CommonBackgroundColorProperty = BindableProperty.Create(
            nameof(CommonBackgroundColor), typeof(Color), typeof(ContentFrame), Color.Transparent);

        /// <summary>
        /// The wrappers add no logic of their own; style values and bindings arrive through the
        /// bindable properties above, not through these setters.
        /// </summary>
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public float BorderWidth { get => (float)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float ShadowRadius { get => (float)GetValue(ShadowRadiusProperty); set => SetValue(ShadowRadiusProperty, value); }
        public float ShadowX { get => (float)GetValue(ShadowXProperty); set => SetValue(ShadowXProperty, value); }
        public float ShadowY { get => (float)GetValue(ShadowYProperty); set => SetValue(ShadowYProperty, value); }
        public Color ShadowColor { get => (Color)GetValue(ShadowColorProperty); set => SetValue(ShadowColorProperty, value); }
        public float ShadowOpacity { get => (float)GetValue(ShadowOpacityProperty); set => SetValue(ShadowOpacityProperty, value); }
        public Color CommonBackgroundColor { get => (Color)GetValue(CommonBackgroundColorProperty); set => SetValue(CommonBackgroundColorProperty, value); }
    }
}
