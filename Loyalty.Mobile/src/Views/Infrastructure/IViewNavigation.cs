/*
 * Navigation contract for Xamarin.Forms: push an item or a type T, optionally after an async
 * prepare action on the created object, navigate over the current view, go back, and show alerts.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Infrastructure
{
    public interface IViewNavigation
    {
        void Navigate(Object item);
        Object Navigate<T>();
        Task<Object> NavigateAsync<T>();

        Object Navigate<T>(Func<Object, Task> prepareAction);
        
        Task NavigateOverAsync(Object item);
        void NavigateOver(View view);
        Task<Object> NavigateOverAsync<T>();
        Task<Object> NavigateOverAsync<T>(Func<Object, Task> prepareAction);
        Object BackToRoot();
        /// <summary>
        /// Steps back backwardStepCount levels, one by default; BackToRoot instead returns to the
        /// first view.
        /// </summary>
        Task<Object> BackwardAsync(int backwardStepCount = 1);

        void DisplayAlert(String title, String message, String button);
        Task<Boolean> DisplayAlertAsync(String title, String message, String accept, String cancel);
    }
}
