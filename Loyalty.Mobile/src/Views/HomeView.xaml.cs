/*
 * Builds a home screen whose card background, card description and indicator description areas
 * take their control templates from a bindable customer provider. Setting CustomerProvider runs
 * the static change handler, which assigns all three templates at once. When the provider gives no
 * indicator template, one is built in code: a bordered frame around a stack that repeats an item
 * view for each entry in the templated parent's Items.
 */
using Loyalty.Mobile.Providers;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public partial class HomeView : ContentView
    {
        public HomeView()
        {
            InitializeComponent();
        }

        public ICustomerProvider CustomerProvider { get => (ICustomerProvider)GetValue(CustomerProviderProperty); set => SetValue(CustomerProviderProperty, value); }

        public static readonly BindableProperty CustomerProviderProperty = BindableProperty.Create(
            nameof(CustomerProvider),
            typeof(ICustomerProvider),
            typeof(HomeView),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: CustomerProviderPropertyChangedHandler);

        /// <summary>
        /// Applies the provider's card and indicator templates; a provider without its own
        /// template falls back to the template of the same key in this view's resources, and for
        /// the indicator to the frame of indicator items.
        /// </summary>
        private static void CustomerProviderPropertyChangedHandler(BindableObject bindable, object oldValue, object newValue)
        {
            // A null or non-provider value returns early, so clearing the provider leaves the last
            // applied templates in place.
            if (!(bindable is HomeView view) || !(newValue is ICustomerProvider customerProvider))
                return;

            // The resource indexer fails if the key is missing, so both fallback keys must be
            // defined in this view's resources.
            view.CardBackgroundContentView.ControlTemplate =
                customerProvider.CardBackgroundTemplate ?? (ControlTemplate)view.Resources["CardBackgroundTemplate"];
            view.CardDescriptionContentView.ControlTemplate =
                customerProvider.CardDescriptionTemplate ?? (ControlTemplate)view.Resources["CardDescriptionTemplate"];
            view.IndicatorDescriptionContentView.ControlTemplate =
                customerProvider.IndicatorDescriptionTemplate ?? new ControlTemplate(view.CreateIndicatorItemsFrame);
        }

        /// <summary>
        /// Serves as the DataTemplate factory, so each entry in the indicator's items source gets
        /// its own freshly created view.
        /// </summary>
        private static object CreateIndicatorItemView() => CreateIndicatorDescriptionItemTemplate().CreateContent();

        public ICommand IndicatorDescriptionSwipeCommand { get => (ICommand)GetValue(IndicatorDescriptionSwipeCommandProperty); set => SetValue(IndicatorDescriptionSwipeCommandProperty, value); }

        public static readonly BindableProperty IndicatorDescriptionSwipeCommandProperty = BindableProperty.Create(
           nameof(IndicatorDescriptionSwipeCommand),
           typeof(ICommand),
           typeof(HomeView),
           defaultBindingMode: BindingMode.TwoWay);

        private object CreateIndicatorItemsFrame()
        {
            var itemsLayout = new StackLayout { Spacing = 5d };
            // Pointing the layout's context at the templated parent lets the next binding reach
            // the hosting ContentView's own BindingContext.
            itemsLayout.SetBinding(BindingContextProperty, new Binding(".", source: RelativeBindingSource.TemplatedParent));
            // Resolves through the templated parent, e.g. a host whose BindingContext exposes
            // Items of three entries yields three stacked item views.
            itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BindingContext.Items", BindingMode.TwoWay));
            itemsLayout.SetValue(BindableLayout.ItemTemplateProperty, new DataTemplate(CreateIndicatorItemView));

            var frame = new ContentFrame();
            frame.SetValue(ContentFrame.CornerRadiusProperty, 15f);
            frame.SetValue(ContentFrame.BorderWidthProperty, 1f);
            frame.SetValue(ContentFrame.ShadowRadiusProperty, 2f);
            frame.SetValue(ContentFrame.ShadowXProperty, 2f);
            frame.SetValue(ContentFrame.ShadowYProperty, 2f);
            // Dynamic resources let the border and shadow colors follow later changes to these
            // resource keys.
            frame.SetDynamicResource(ContentFrame.BorderColorProperty, "IndicatorItemFrameColor");
            frame.SetDynamicResource(ContentFrame.ShadowColorProperty, "TransparentColor");
            frame.SetValue(ContentView.ContentProperty, itemsLayout);

            return frame;
        }
    }
}
