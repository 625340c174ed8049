using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// A converter that XAML can declare inline as a markup extension, with its properties set there.
    /// </summary>
    public abstract class ConverterBase<T> : IValueConverter, IMarkupExtension<IValueConverter> where T : ConverterBase<T>
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
