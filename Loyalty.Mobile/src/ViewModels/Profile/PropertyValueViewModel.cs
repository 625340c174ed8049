/*
 * Bindable item pairing a numeric Id with a display Name; both are plain auto-properties that
 * raise no change notification.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Models;
using Loyalty.Mobile.ViewModels.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class PropertyValueViewModel : BindableBaseViewModel
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
    }
}
