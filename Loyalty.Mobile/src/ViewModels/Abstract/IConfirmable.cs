/*
 * Exposes Accept and Deny events, with no event data, for confirmation.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IConfirmable
    {
        event EventHandler Accept;
        event EventHandler Deny;
    }
}
