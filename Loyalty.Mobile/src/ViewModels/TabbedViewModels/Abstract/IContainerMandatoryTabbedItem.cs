/*
 * Mandatory tab that holds child tabbed items and raises Tapped with
 * ToolbarExtensionTappedEventArgs; RaiseTapped takes the visibility flag to report.
 */
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Abstract;
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract
{
    public interface IContainerMandatoryTabbedItem : IMandatoryTabbedItem
    {
        event EventHandler<ToolbarExtensionTappedEventArgs> Tapped;

        IEnumerable<ITabbedItem> Items { get; }

        void RaiseTapped(bool isVisible);
    }
}
