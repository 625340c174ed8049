/*
 * Code-behind for a location screen: tapping a tab label sets the view model's selection, and
 * finishing location selection runs the close command, then pops the popup modal when the view is
 * shown as a popup.
 */
using Loyalty.Mobile.Core;
using Loyalty.Mobile.Models;
using Loyalty.Mobile.ViewModels.Base;
using Loyalty.Mobile.ViewModels.Stores;
using System;
using ViewModelLib.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationView : DisposableView
    {
        public LocationView()
        {
            InitializeComponent();
        }

        void OnTabChanged(object sender, EventArgs args)
        {
            if (sender is Label tabButton && BindingContext is LocationViewModel viewModel)
            {
                // Any label other than TabLocationButton selects Favorite.
                viewModel.Selection = tabButton == TabLocationButton ? LocationControlSelection.Location : LocationControlSelection.Favorite;
            }
        }

        void OnSelectLocationCompleted()
        {
            // Does nothing unless the binding context is a LocationViewModel and the close command
            // can execute.
            if (BindingContext is LocationViewModel viewModel && viewModel.CloseSelectLocationCommand.CanExecute(null))
            {
                viewModel.CloseSelectLocationCommand.Execute(null);

                // If Navigation is not an IPopupModalNavigation, the null-conditional call skips
                // the pop.
                if (viewModel.IsPopup)
                {
                    (ViewModel.Navigation as IPopupModalNavigation)?.PopPopupModalAsync();
                }
            }
        }
    }
}
