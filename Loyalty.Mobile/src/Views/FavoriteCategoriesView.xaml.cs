/*
 * Forwards a draggable panel's hide event to a command bound once from the associated view model,
 * keeps the web view's height equal to this view's height, and on disposal releases the web view
 * and two child views, clearing each child view's triggers first.
 */
using System;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Extensions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using static Xamarin.Forms.PancakeView.PancakeView;

namespace Loyalty.Mobile.Views
{
    public partial class FavoriteCategoriesView : DisposableView
    {
        public static readonly BindableProperty DraggableOnHidedCommandProperty = BindableProperty.Create(nameof(DraggableOnHidedCommand), typeof(ICommand), typeof(FavoriteCategoriesView));
        
        public ICommand DraggableOnHidedCommand
        {
            get => (ICommand)GetValue(DraggableOnHidedCommandProperty);
            set => SetValue(DraggableOnHidedCommandProperty, value);
        }

        public FavoriteCategoriesView()
        {
            InitializeComponent();
            // OneTime reads the command once from the binding context, so a command the view model
            // replaces later is not picked up.
            SetBinding(DraggableOnHidedCommandProperty, new Binding("AssociatedViewModel.DraggableOnHidedCommand", BindingMode.OneTime));
        }
        
        
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Zero or negative heights are skipped, so the web view keeps its last positive height
            // request.
            if (height <= 0)
                return;

            JsWebView.HeightRequest = height;
        }
        
        private void DraggableView_OnHide(object sender, EventArgs e)
        {
            // Nothing happens when no command is bound.
            DraggableOnHidedCommand?.Execute(default);
        }
        
        public override void Dispose()
        {
            JsWebView.Dispose();
            
            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();

            ModernEmptySplashView.Triggers.Clear();
            ModernEmptySplashView.Dispose();
            
            // Base disposal runs last, after the child views are released.
            base.Dispose();
        }
    }
}
