/*
 * Code-behind for an info page: tapping the back arrow goes back one step, and on Android each
 * image's height is rescaled once from its laid-out width.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Infrastructure;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoView : DisposableView
    {
        public InfoView()
        {
            InitializeComponent();
        }

        private void BackArrow_Tapped(object sender, EventArgs e)
        {
            ViewNavigation.Instance.BackwardAsync(1);
        }

        private void Image_SizeChanged(object sender, EventArgs e)
        {
            // manually changing the image sizes for Android, since it does not work apparently
            if (Device.RuntimePlatform.Equals("Android"))
            {
                if (sender is Image image)
                {
                    // Unsubscribing first makes this run once per image, since setting
                    // HeightRequest may resize it and raise SizeChanged again.
                    image.SizeChanged -= Image_SizeChanged;

                    SizeRequest sizeRequest = image.Measure(double.PositiveInfinity, double.PositiveInfinity);
                    // E.g. laid-out width 300, measured width 600, height 400 gives ratio 0.5 and
                    // HeightRequest 200.
                    double ratio = image.Width / sizeRequest.Request.Width;

                    image.HeightRequest = image.Height * ratio;
                }
            }
        }
    }
}
