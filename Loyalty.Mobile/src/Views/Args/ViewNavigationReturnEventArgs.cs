using System;

namespace Loyalty.Mobile.Views.Args
{
    /// <summary>
    /// The handler sets the view model of the view that is shown after the return.
    /// </summary>
    public class ViewNavigationReturnEventArgs : EventArgs
    {
        public object ViewModel { get; set; }
    }
}
