// Stand-in for the Xamarin.Forms.PancakeView package (not served here): the container with the
// corner radius and border the app sets. Nothing is drawn here, so the values are only kept.
namespace Xamarin.Forms.PancakeView
{
    /// <summary>A ContentView with rounded corners and an optional border.</summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>The border drawn around the view; null draws none.</summary>
        public Border Border { get; set; }
    }

    public class Border
    {
        public Color Color { get; set; }

        public int Thickness { get; set; }
    }
}
