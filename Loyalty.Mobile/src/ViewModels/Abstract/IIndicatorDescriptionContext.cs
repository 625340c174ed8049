/*
 * Refreshes from an IndicatorViewModel and raises OnVisibilityChanged without event data.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IIndicatorDescriptionContext
    {
        event EventHandler OnVisibilityChanged;

        void Update(IndicatorViewModel indicator);
    }
}
