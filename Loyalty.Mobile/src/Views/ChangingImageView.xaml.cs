/*
 * Shows an image that tilts back and forth on a timer until the view is disposed. Setting an image
 * source starts the rotation loop, and Dispose cancels the shared token and removes the binding.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangingImageView : DisposableView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(ChangingImageView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: ImageSourcePropertyChanged);

        /// <summary>
        /// Shared by every loop this view starts, so one Cancel in Dispose stops them all.
        /// </summary>
        readonly CancellationTokenSource mCancellationTokenSource = new CancellationTokenSource();

        public ChangingImageView()
        {
            InitializeComponent();
        }

        public static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null or non-image value starts nothing.
            if (!(bindable is ChangingImageView changingImageView) || !(newValue is ImageSource))
                return;

            changingImageView.RotateImage(changingImageView.Delay, changingImageView.mCancellationTokenSource.Token).SuppressWarning();
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Seconds between turns; 0 turns without waiting.
        /// </summary>
        public int Delay { get; set; }

        async Task RotateImage(int delay, CancellationToken token)
        {
            double angle = 0;
            int factor = 1;

            // Checked only before each wait, so a loop ends after its current delay and turn.
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(delay));

                await RotatedImage.RotateTo(angle);

                // Turns to 0 and then -90, alternating indefinitely.
                factor *= -1;
                angle += 90 * factor;
            }
        }

        public override void Dispose()
		{
            mCancellationTokenSource.Cancel();
            RemoveBinding(ImageSourceProperty);
            base.Dispose();
        }
	}
}
