/*
 * Supplies the feedback page's parameterless constructor, which builds its XAML-compiled content
 * on a page type deriving from DisposableView.
 */
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.Abstractions;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Attaches;
using Loyalty.Mobile.Services;
using AutoMapper.Internal;
using Loyalty.Mobile.Services.Abstractions;
using Loyalty.Mobile.Views.Models;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackView : DisposableView
    {
        public FeedbackView()
        {
            // Builds the element tree declared in XAML; named controls stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}
