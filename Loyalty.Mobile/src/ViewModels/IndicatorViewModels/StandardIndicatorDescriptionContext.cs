/*
 * Holds description rows. On Update it refreshes each row, then reports through
 * OnVisibilityChanged whether any row is visible.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Loyalty.Mobile.ViewModels.IndicatorViewModels
{
    public class StandardIndicatorDescriptionContext : IIndicatorDescriptionContext
    {
        public event EventHandler OnVisibilityChanged;
        public IEnumerable<IndicatorDescriptionItemViewModel> Items
        {
            get;set;
        }

        public void Update(IndicatorViewModel indicator)
        {
            // Items must be non-null here. Each row recalculates from its own action; the
            // indicator argument is not passed to them.
            foreach (var item in Items)
            {
                item.Update();
            }

            // Raised after every row has updated, so visibility reflects the new values; the
            // sender is this context.
            OnVisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs
            {
                IsVisible = Items.Any(x => x.IsVisible)
            });
        }
    }
}
