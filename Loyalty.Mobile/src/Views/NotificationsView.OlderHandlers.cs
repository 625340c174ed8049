/*
 * Code-behind for the notifications page: it loads the compiled XAML, exposes the binding context
 * as a typed view model, and closes swipe rows either when a swipe finishes or when a tap lands
 * inside an open row.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.Models;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsView : DisposableView
    {
        public NotificationsView()
        {
            InitializeComponent();
        }

        public NotificationsViewModel ViewModel
        {
            // Null when the binding context is unset or of another type.
            get { return BindingContext as NotificationsViewModel; }
        }

        void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            ((SwipeView)sender).Close();
        }

        void MarkPancakeViewGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Expects the tapped element's parent to be a Grid whose parent is the SwipeView; any
            // other layout makes a cast throw.
            Grid rootGrid = (Grid)((Element)sender).Parent;
            SwipeView swipeView = (SwipeView)((Element)rootGrid).Parent;
            swipeView.IsOpen = false;
        }
    }
}
