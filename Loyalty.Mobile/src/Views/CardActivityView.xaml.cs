/*
 * Compiled XAML view whose Dispose detaches bindings before base disposal: StackLayout tap
 * gestures lose their command bindings and are removed, then ListView's items source and template
 * bindings are dropped.
 */
using Loyalty.Mobile.ViewModels;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardActivityView : DisposableView
    {
        public CardActivityView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            // The loop runs over a copy, so clearing the live collection below does not affect it.
            var gestures = StackLayout.GestureRecognizers.ToList();
            gestures.ForEach(x =>
            {
                // Recognizers of other types get no unbinding and are only removed by Clear.
                if (x is TapGestureRecognizer tapGesture)
                {
                    tapGesture.RemoveBinding(TapGestureRecognizer.CommandProperty);
                    tapGesture.RemoveBinding(TapGestureRecognizer.CommandParameterProperty);
                }
            });
            StackLayout.GestureRecognizers.Clear();
            ListView.RemoveBinding(ItemsView<Cell>.ItemsSourceProperty);
            ListView.RemoveBinding(ItemsView<Cell>.ItemTemplateProperty);
            // Runs last, after this view's own bindings are detached.
            base.Dispose();
        }
    }
}
