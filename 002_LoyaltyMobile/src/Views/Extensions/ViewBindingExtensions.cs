using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Extensions
{
    public static class ViewBindingExtensions
    {
        /// <summary>
        /// Binds the background colour to the source property of the nearest ancestor that declares
        /// it, so the colour follows once the view is placed inside that ancestor.
        /// </summary>
        public static T BindBackgroundColor<T>(this T view, BindableProperty source) where T : VisualElement
        {
            view.SetBinding(VisualElement.BackgroundColorProperty, new Binding(source.PropertyName,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, source.DeclaringType)));
            return view;
        }
    }
}
