/*
 * Builds a data template that shows each bound item as a stack of two labels, its Name above its
 * Value, each styled by a resource key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {

        private static DataTemplate CreateNameValueItemTemplate()
        {
            // The factory runs once per rendered item, so no two rows share labels.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout();

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "Name");
                // A dynamic resource follows later changes to the style under this key.
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                itemLayout.Children.Add(nameLabel);

                var valueLabel = new Label();
                valueLabel.SetBinding(Label.TextProperty, "Value");
                valueLabel.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");
                itemLayout.Children.Add(valueLabel);

                return itemLayout;
            });
        }
    }
}
