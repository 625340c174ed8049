/*
 * Tabbed item that reports whether a given view-model type belongs to it.
 */
using System;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract
{
    public interface IMandatoryTabbedItem : ViewModels.Abstract.ITabbedItem
    {
        bool HasAssociatedType(Type viewModelType);
    }
}
