using System;
using System.Globalization;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// Turns a SizeChanged event into the height of the element that raised it, given as the
    /// parameter.
    /// </summary>
    public class HeightArgsConverter : ConverterBase<HeightArgsConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => parameter is VisualElement element ? (object)element.Height : null;
    }
}
