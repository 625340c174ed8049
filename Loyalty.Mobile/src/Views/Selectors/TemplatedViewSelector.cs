/*
 * Base for selectors that build a view from an item; as a markup extension it returns itself, so
 * XAML can declare it inline.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views.Selectors
{
    public abstract class TemplatedViewSelector : BindableObject, IMarkupExtension
    {
        public abstract View SelectView(object item);

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
