/*
 * Supplies a title and a description line for display, formatted as version then build in
 * parentheses, for example "1.4.0 (57)".
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels
{
    public class ApplicationVersionViewModel : BindableBaseViewModel
    {
        public string Title { get; }
        public string Description { get; }

        public ApplicationVersionViewModel(IBuildInfoService buildInfoService)
        {
            Title = AppResources.ApplicationVersion;
            Description = $"{buildInfoService.GetVersion()} ({buildInfoService.GetBuild()})";
        }
    }
}
