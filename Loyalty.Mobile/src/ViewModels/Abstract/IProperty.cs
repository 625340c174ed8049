/*
 * Profile property with a title, description and visibility, a VisibilityChanged event, and the
 * inherited IsPermanent flag.
 */
using Loyalty.Mobile.ViewModels.Args;
using System;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IProperty : IPermanent
    {
        string Title { get; }
        string Description { get; }
        bool IsVisible { get; }

        event EventHandler<VisibilityChangedEventArgs> VisibilityChanged;
    }
}
