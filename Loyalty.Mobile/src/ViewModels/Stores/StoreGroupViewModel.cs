/*
 * A list of store view models that also carries a group type and a title.
 */
using Loyalty.Mobile.Enums;
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.Stores
{
    public class StoreGroupViewModel : List<StoreViewModel>
    {
        public StoreGroupType Type { get; set; }

        public string Title { get; set; }
    }
}
