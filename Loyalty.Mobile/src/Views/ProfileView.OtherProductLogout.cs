/*
 * Disables LogoutButton, calls App.gotoCodeScreen and then App.Logout, and finally disposes this
 * view.
 */
using System;
using Loyalty.Mobile.Models;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Components;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : DisposableView
    {
        private void Button_Clicked(object sender, EventArgs e)
        {
            // Disabling the button first stops further taps from running the logout sequence
            // again.
            LogoutButton.IsEnabled = false;
            App.gotoCodeScreen();
            App.Logout();
            this.Dispose();

        }
    }
}
