/*
 * Tab contract covering the icon, a title with a wrapped form and wrap sign, visibility,
 * availability, settings application and select or deselect callbacks.
 * InitializationTaskCompletion is a TaskCompletionSource<bool> whose Task callers can await.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface ITabbedItem : IPermanent
    {
        event EventHandler OnVisibilityChanged;

        TaskCompletionSource<bool> InitializationTaskCompletion { get; }

        ImageSource Icon { get; }
        string Title { get; }
        string WrapTitle { get; }
        char WrapSign { get; }
        bool IsVisible { get; }
        bool IsAvailable { get; }

        void ApplySettings(SettingsModel settings);

        Task OnSelectedAsync();

        void OnDeselected();
    }
}
