using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Lets a binding name the view an action works on, since actions themselves are not bindable.
    /// </summary>
    public class TargetViewBindableContainer : BindableObject
    {
        public static readonly BindableProperty TargetViewProperty = BindableProperty.Create(
            nameof(TargetView), typeof(VisualElement), typeof(TargetViewBindableContainer));

        public VisualElement TargetView
        {
            get => (VisualElement)GetValue(TargetViewProperty);
            set => SetValue(TargetViewProperty, value);
        }
    }
}
