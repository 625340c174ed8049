/*
 * Event data that carries a settings model.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class SettingsUpdatedEventArgs : EventArgs
    {
        public SettingsModel Settings { get; set; }
    }
}
