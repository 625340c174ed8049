using System.Threading.Tasks;
using Loyalty.Mobile.Views.Enums;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// The panel of further toolbar items, four to a row. It starts hidden and slides in and out
    /// on the side SnapType names; it is shown only when ShouldBeVisible.
    /// </summary>
    public class ToolbarExtensionView : CustomToolbar
    {
        public static readonly BindableProperty ShouldBeVisibleProperty = BindableProperty.Create(
            nameof(ShouldBeVisible), typeof(bool), typeof(ToolbarExtensionView), false);
        public static readonly BindableProperty SnapTypeProperty = BindableProperty.Create(
            nameof(SnapType), typeof(SnapType), typeof(ToolbarExtensionView), SnapType.Default);

        public bool ShouldBeVisible { get => (bool)GetValue(ShouldBeVisibleProperty); set => SetValue(ShouldBeVisibleProperty, value); }
        public SnapType SnapType { get => (SnapType)GetValue(SnapTypeProperty); set => SetValue(SnapTypeProperty, value); }

        public ToolbarExtensionView()
        {
            IsVisible = false;
            ItemsGrid.Padding = new Thickness(0, 10);
            ItemsGrid.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
        }

        protected override int ColumnCount(int itemCount) => 4;

        public void DeselectAll()
        {
            SelectedItem = null;
        }

        /// <summary>
        /// Completes when the slide has finished.
        /// </summary>
        public async Task SetVisibilityAsync(bool isVisible)
        {
            isVisible &= ShouldBeVisible;
            var hiddenOffset = SnapType == SnapType.Down ? Height : SnapType == SnapType.Up ? -Height : 0;

            if (isVisible)
            {
                TranslationY = hiddenOffset;
                IsVisible = true;
                await this.TranslateTo(0, 0, 250);
            }
            else if (IsVisible)
            {
                await this.TranslateTo(0, hiddenOffset, 250);
                IsVisible = false;
            }
        }
    }
}
