/*
 * Builds a horizontal, scroll-bar-free strip showing one templated view per item of the binding
 * context's Attachments.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using Loyalty.Mobile.ViewModels;
using Xamarin.Essentials;

namespace Loyalty.Mobile.Views
{
	public partial class FeedbackView : DisposableView
    {
        private object CreateAttachmentsView()
        {
            var attaches = new StackLayout
            {
                StyleId = "Attaches",
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 100d,
                Spacing = 5d
            };
            // OneTime reads Attachments only when the binding context is applied; assigning a new
            // collection later is ignored, though change notifications from the bound collection
            // still update items.
            attaches.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Attachments", BindingMode.OneTime));
            BindableLayout.SetItemTemplate(attaches, new DataTemplate(CreateAttachmentView));

            var scroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HorizontalOptions = LayoutOptions.Start
            };

            // A separate name scope on the scroll view lets the inner layout be found by the name
            // "Attaches" from it.
            var nameScope = new NameScope();
            NameScope.SetNameScope(scroll, nameScope);
            ((INameScope)nameScope).RegisterName("Attaches", attaches);

            scroll.Content = attaches;
            return scroll;
        }
    }
}
