/*
 * Event data that carries a sequence of card view models.
 */
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class CardsUpdatedEventArgs : EventArgs
    {
        public IEnumerable<CardViewModel> Cards { get; set; }
    }
}
