/*
 * Picker over PropertyValueViewModel options that lists the available values and exposes the
 * chosen one.
 */
using Loyalty.Mobile.ViewModels.Profile;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IEnumChoosable : IChoosable<PropertyValueViewModel>
    {
        IEnumerable<PropertyValueViewModel> Values { get; }

        PropertyValueViewModel EnumValue { get; }
    }
}
