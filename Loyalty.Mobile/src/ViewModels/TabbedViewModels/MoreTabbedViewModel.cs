/*
 * Container tab that exposes the injected optional tab items through Items and reports
 * toolbar-extension visibility through its Tapped event. It is always visible and available.
 * RaiseTapped passes on a caller's visibility flag, and deselection sends false.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class MoreTabbedViewModel : TabbedViewModel<BindableBaseViewModel>, IContainerMandatoryTabbedItem
    {
        public event EventHandler<ToolbarExtensionTappedEventArgs> Tapped;

        public IEnumerable<ITabbedItem> Items { get; }

        public MoreTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider, IEnumerable<IOptionalTabbedItem> optionalItems) : base(lifetimeScope, customerProvider)
        {
            Title = I18N.More;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "more.png");
            Items = optionalItems;
            IsAvailable = IsVisible = true;
        }

        public void RaiseTapped(bool isVisible)
        {
            // The event carries only the flag; subscribers decide what showing or hiding means.
            Tapped?.Invoke(this, new ToolbarExtensionTappedEventArgs { IsVisible = isVisible });
        }

        public override void OnDeselected()
        {
            base.OnDeselected();
            // Raised after base.OnDeselected with IsVisible false, so subscribers hide the
            // extension whenever the tab loses selection.
            Tapped?.Invoke(this, new ToolbarExtensionTappedEventArgs { IsVisible = false });
        }
    }
}
