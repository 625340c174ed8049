/*
 * Chooses the template for each profile form row by its property view model type, from eleven
 * template properties set in XAML. The checks run in a fixed order and the first match wins, so if
 * one property type derives from another, the derived type must be checked first.
 */
using Loyalty.Mobile.ViewModels.Profile;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    public class ProfilePropertyTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LabelTemplate { set; get; }
        public DataTemplate IntegerTemplate { set; get; }
        public DataTemplate StringTemplate { set; get; }
        public DataTemplate PhoneTemplate { set; get; }
        public DataTemplate BoolTemplate { set; get; }
        public DataTemplate DateTemplate { set; get; }
        public DataTemplate EnumTemplate { set; get; }
        public DataTemplate ChangePasswordTemplate { set; get; }
        public DataTemplate SettingsTemplate { set; get; }
        public DataTemplate DeleteAccountTemplate { set; get; }
        public DataTemplate ContinueTemplate { set; get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A template property left unset makes the selector return null for that type.
            if (item is IntegerPropertyViewModel)
                return IntegerTemplate;
            if (item is StringPropertyViewModel)
                return StringTemplate;
            if (item is PhonePropertyViewModel)
                return PhoneTemplate;
            if (item is DatePropertyViewModel)
                return DateTemplate;
            if (item is EnumPropertyViewModel)
                return EnumTemplate;
            if (item is LabelPropertyViewModel)
                return LabelTemplate;
            if (item is BoolPropertyViewModel)
                return BoolTemplate;
            if (item is ChangePasswordPropertyViewModel)
                return ChangePasswordTemplate;
            if (item is SettingsPropertyViewModel)
                return SettingsTemplate;
            if (item is DeleteAccountPropertyViewModel)
                return DeleteAccountTemplate;
            // Any item not matched above, null included, gets the continue template.
            return ContinueTemplate;
        }
    }
}
