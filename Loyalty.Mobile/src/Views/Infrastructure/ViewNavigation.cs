/*
 * Navigation bus for view models. Each method only raises an event with an args object, and the
 * subscribing view layer does the actual navigation and writes results back into those args: the
 * created ViewModel, a PrepareViewTask, or an alert result. Synchronous methods read the args as
 * soon as the event returns, so handlers must fill them before returning. Async methods await the
 * task the handler supplied.
 */
using System;
using System.Threading.Tasks;
using Loyalty.Mobile.Views.Args;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Infrastructure
{
    public class ViewNavigation : IViewNavigation
    {
        private static IViewNavigation _instance;
        /// <summary>
        /// Created on first access and reused afterwards; the private constructor makes this the
        /// only way to get an instance.
        /// </summary>
        public static IViewNavigation Instance => _instance ?? (_instance = new ViewNavigation());

        public event EventHandler<ViewNavigationEventArgs> OnNavigate;
        public event EventHandler<ViewNavigationEventArgs> OnNavigateOver;
        public event EventHandler<ViewNavigationReturnEventArgs> OnBackToRoot;
        public event EventHandler<ViewNavigationBackwardEventArgs> OnBackward;
        public event EventHandler<ViewNavigationAlertEventArgs> OnDisplayAlert;

        private ViewNavigation() { }

        public void Navigate(object item) => OnNavigate?.Invoke(this, new ViewNavigationEventArgs{ViewModel = item});

        /// <summary>
        /// Navigates by view model type, then waits for the handler's PrepareViewTask before
        /// returning the view model the handler produced.
        /// </summary>
        public async Task<object> NavigateAsync<T>()
        {
            var args = new ViewNavigationEventArgs { ViewModelType = typeof(T) };
            OnNavigate?.Invoke(this, args);
            await args.PrepareViewTask;
            return args.ViewModel;
        }

        public object Navigate<T>() => Navigate<T>(null);

        /// <summary>
        /// prepareAction is handed to the handler, but this overload returns as soon as the
        /// handlers return, without awaiting PrepareViewTask.
        /// </summary>
        public object Navigate<T>(Func<object, Task> prepareAction)
        {
            var args = new ViewNavigationEventArgs{ViewModelType = typeof(T), PrepareAction = prepareAction};
            OnNavigate?.Invoke(this, args);
            return args.ViewModel;
        }

        /// <summary>
        /// The NavigateOver variants raise OnNavigateOver instead of OnNavigate; this one passes a
        /// view that is already built.
        /// </summary>
        public void NavigateOver(View view) => OnNavigateOver?.Invoke(this, new ViewNavigationEventArgs() {View = view});

        public async Task NavigateOverAsync(object item)
        {
            var args = new ViewNavigationEventArgs {ViewModel = item};
            OnNavigateOver?.Invoke(this, args);
            await args.PrepareViewTask;
        }

        public async Task<object> NavigateOverAsync<T>()
        {
            var args = new ViewNavigationEventArgs {ViewModelType = typeof(T)};
            OnNavigateOver?.Invoke(this, args);
            await args.PrepareViewTask;
            return args.ViewModel;
        }

        public async Task<object> NavigateOverAsync<T>(Func<object, Task> prepareAction)
        {
            var args = new ViewNavigationEventArgs { ViewModelType = typeof(T), PrepareAction = prepareAction };
            OnNavigateOver?.Invoke(this, args);
            await args.PrepareViewTask;
            return args.ViewModel;
        }

        /// <summary>
        /// Returns whatever view model the root handler stored in the args.
        /// </summary>
        public object BackToRoot()
        {
            var args = new ViewNavigationReturnEventArgs();
            OnBackToRoot?.Invoke(this, args);
            return args.ViewModel;
        }

        /// <summary>
        /// BackwardStepCount tells the handler how many steps to go back; the method then awaits
        /// PrepareViewTask and returns the resulting view model.
        /// </summary>
        public async Task<object> BackwardAsync(int backwardStepCount)
        {
            var args = new ViewNavigationBackwardEventArgs {BackwardStepCount = backwardStepCount};
            OnBackward?.Invoke(this, args);
            await args.PrepareViewTask;
            return args.ViewModel;
        }

        /// <summary>
        /// The single button text is stored as Cancel, and Accept stays unset.
        /// </summary>
        public void DisplayAlert(string title, string message, string button) =>
            OnDisplayAlert?.Invoke(this, new ViewNavigationAlertEventArgs(){Title = title, Message = message, Cancel = button});
        
        /// <summary>
        /// Returns the task of ResultTaskCompletion, so it finishes only when the alert handler
        /// completes that source with the user's choice.
        /// </summary>
        public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
        {
            var args = new ViewNavigationAlertEventArgs { Title = title, Message = message, Accept = accept, Cancel = cancel };
            OnDisplayAlert?.Invoke(this, args);
            return args.ResultTaskCompletion.Task;
        }
    }
}
