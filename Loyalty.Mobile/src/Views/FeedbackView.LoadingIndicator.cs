/*
 * Builds the data template for the feedback view's loading indicator, which binds its customer
 * provider once and uses a trigger on IsLoading to show and fade in the indicator while loading,
 * then fade it out and hide it afterwards.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Refractored.XamForms.PullToRefresh;
using Loyalty.Mobile.ViewModels;
using MvvmHelpers.Commands;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Loyalty.Mobile.Models;
using Xamarin.CommunityToolkit.ObjectModel;
using Loyalty.Mobile.Views.Actions;

namespace Loyalty.Mobile.Views
{
    public partial class FeedbackView : DisposableView
    {

        /// <summary>
        /// The factory delegate runs each time the template creates content, so every indicator
        /// gets its own trigger and action instances.
        /// </summary>
        private DataTemplate CreateLoadingIndicatorTemplate()
        {
            return new DataTemplate(() =>
            {
                var indicator = new ModernActivityIndicatorView();
                // OneTime binding reads CustomerProvider only when the binding context is set, so
                // later changes to it are not picked up.
                indicator.SetBinding(ModernActivityIndicatorView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));

                // The trigger's enter actions run when IsLoading matches "True", and its exit
                // actions run when it stops matching.
                var loadingTrigger = new DataTrigger(typeof(ModernActivityIndicatorView))
                {
                    Binding = new Binding("IsLoading", BindingMode.OneWay),
                    Value = "True"
                };

                // Visibility is switched on first so that the opacity fade-in that follows can be
                // seen.
                loadingTrigger.EnterActions.Add(new VisibilityAction
                {
                    SourceVisibility = false,
                    TargetVisibility = true
                });
                loadingTrigger.EnterActions.Add(new ViewOpacityAnimation
                {
                    SourceOpacity = 0d,
                    TargetOpacity = 1d,
                    Duration = 150d
                });

                loadingTrigger.ExitActions.Add(new ViewOpacityAnimation
                {
                    SourceOpacity = 1d,
                    TargetOpacity = 0d,
                    Duration = 150d
                });
                // The delay equals the 150 fade-out duration, so hiding lines up with the end of
                // the fade.
                loadingTrigger.ExitActions.Add(new VisibilityAction
                {
                    SourceVisibility = true,
                    TargetVisibility = false,
                    Delay = 150d
                });

                indicator.Triggers.Add(loadingTrigger);
                return indicator;
            });
        }
    }
}
