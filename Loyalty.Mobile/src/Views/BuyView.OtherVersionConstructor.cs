/*
 * Mirrors the view's binding context onto mySelector: the view's own change pushes it every time,
 * while a CellTemplate change only fills it when mySelector has none.
 */
using Loyalty.Mobile.ViewModels;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyView : DisposableView
    {
        public BuyView()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, which creates CellTemplate from the XAML.
            CellTemplate.BindingContextChanged += CellTemplate_BindingContextChanged;
        }

        private void CellTemplate_BindingContextChanged(object sender, EventArgs e)
        {
            // A context already on mySelector is left unchanged.
            if (mySelector != null && mySelector.BindingContext is null)
                mySelector.BindingContext = BindingContext;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (mySelector != null)
                mySelector.BindingContext = BindingContext;
        }
    }
}
