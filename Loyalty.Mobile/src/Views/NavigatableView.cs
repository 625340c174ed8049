using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Views.Args;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.Views.Selectors;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// Hosts the view of the current chapter and the views navigated over it, and handles the
    /// events of <see cref="ViewNavigation"/>. The view of a view model comes from ViewSelector and
    /// gets the view model as its BindingContext; a view model given only by its type is resolved
    /// from the container.
    /// </summary>
    public class NavigatableView : DisposableView
    {
        public static readonly BindableProperty CurrentContentProperty = BindableProperty.Create(
            nameof(CurrentContent), typeof(object), typeof(NavigatableView), null, propertyChanged: CurrentContentPropertyChanged);
        public static readonly BindableProperty ViewSelectorProperty = BindableProperty.Create(
            nameof(ViewSelector), typeof(TemplatedViewSelector), typeof(NavigatableView));
        public static readonly BindableProperty MainPageProperty = BindableProperty.Create(
            nameof(MainPage), typeof(Page), typeof(NavigatableView));
        public static readonly BindableProperty HandleNavigationCommandProperty = BindableProperty.Create(
            nameof(HandleNavigationCommand), typeof(ICommand), typeof(NavigatableView));

        /// <summary>
        /// The root layer first, the views navigated over it after; the last one is on top.
        /// </summary>
        private readonly Grid _layers = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        private readonly List<Task> _uiSuspendTasks = new List<Task>();
        private bool _isNavigating;

        /// <summary>
        /// The view model of the root view. Setting it from outside (the selected tab) shows its
        /// view and drops everything navigated over the old one; null is ignored.
        /// </summary>
        public object CurrentContent
        {
            get => GetValue(CurrentContentProperty);
            set => SetValue(CurrentContentProperty, value);
        }

        public TemplatedViewSelector ViewSelector
        {
            get => (TemplatedViewSelector)GetValue(ViewSelectorProperty);
            set => SetValue(ViewSelectorProperty, value);
        }

        /// <summary>
        /// The page that shows the alerts.
        /// </summary>
        public Page MainPage
        {
            get => (Page)GetValue(MainPageProperty);
            set => SetValue(MainPageProperty, value);
        }

        /// <summary>
        /// Executed with the view model before it becomes the root.
        /// </summary>
        public ICommand HandleNavigationCommand
        {
            get => (ICommand)GetValue(HandleNavigationCommandProperty);
            set => SetValue(HandleNavigationCommandProperty, value);
        }

        public NavigatableView()
        {
            Content = _layers;
            // Touches pass to what lies beneath while the top view lets them (the home screen).
            _layers.ChildAdded += (sender, e) => InputTransparent = _layers.Children.Last().InputTransparent;
            _layers.ChildRemoved += (sender, e) => InputTransparent = _layers.Children.LastOrDefault()?.InputTransparent ?? true;

            var navigation = (ViewNavigation)ViewNavigation.Instance;
            navigation.OnNavigate += Navigation_OnNavigate;
            navigation.OnNavigateOver += Navigation_OnNavigateOver;
            navigation.OnBackToRoot += Navigation_OnBackToRoot;
            navigation.OnBackward += Navigation_OnBackward;
            navigation.OnDisplayAlert += Navigation_OnDisplayAlert;
        }

        /// <summary>
        /// A running UI change (such as the toolbar extension sliding); the next screen change
        /// waits for it.
        /// </summary>
        public void AddUiISuspendTask(Task task)
        {
            _uiSuspendTasks.Add(task);
        }

        private static void CurrentContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Shown after the current message: a tab selected by its view model (MainViewModel.SetChapter)
            // prepares its AssociatedViewModel only after the selection is announced.
            if (bindable is NavigatableView view && !view._isNavigating && newValue != null)
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (view.CurrentContent == newValue)
                        view.ShowRoot(newValue);
                });
        }

        private void Navigation_OnNavigate(object sender, ViewNavigationEventArgs e)
        {
            var viewModel = e.ViewModel ?? ServiceProvider.Instance.Resolve(e.ViewModelType);
            e.ViewModel = viewModel;
            e.PrepareViewTask = OnMainThread(async () =>
            {
                await WaitUiAsync();
                HandleNavigationCommand?.Execute(viewModel);

                _isNavigating = true;
                CurrentContent = viewModel;
                // The toolbar's SelectedItem setter takes no value, so the two-way binding cannot carry
                // the new root to the toolbar's selection (and on to the selected tab): set it there.
                for (var parent = Parent; parent != null; parent = parent.Parent)
                    (parent as OptionalCutomToolbar)?.SetValue(OptionalCutomToolbar.SelectedItemProperty, viewModel);
                _isNavigating = false;
                ShowRoot(viewModel);

                if (e.PrepareAction != null)
                    await e.PrepareAction(viewModel);
            });
        }

        private void Navigation_OnNavigateOver(object sender, ViewNavigationEventArgs e)
        {
            var viewModel = e.View != null ? e.ViewModel : e.ViewModel ?? ServiceProvider.Instance.Resolve(e.ViewModelType);
            e.ViewModel = viewModel;
            e.PrepareViewTask = OnMainThread(async () =>
            {
                await WaitUiAsync();
                if (e.PrepareAction != null)
                    await e.PrepareAction(viewModel);

                var view = e.View ?? CreateView(viewModel);
                if (view != null)
                    _layers.Children.Add(view);
            });
        }

        private void Navigation_OnBackToRoot(object sender, ViewNavigationReturnEventArgs e)
        {
            RemoveLayers(_layers.Children.Count - 1);
            e.ViewModel = TopViewModel;
        }

        /// <summary>
        /// Removes as many views navigated over the root as asked, never the root itself.
        /// </summary>
        private void Navigation_OnBackward(object sender, ViewNavigationBackwardEventArgs e)
        {
            e.PrepareViewTask = OnMainThread(() =>
            {
                RemoveLayers(Math.Min(e.BackwardStepCount, _layers.Children.Count - 1));
                e.ViewModel = TopViewModel;
                return Task.CompletedTask;
            });
        }

        private void Navigation_OnDisplayAlert(object sender, ViewNavigationAlertEventArgs e)
        {
            if (MainPage == null)
                return;

            OnMainThread(async () =>
            {
                if (e.Accept == null)
                {
                    await MainPage.DisplayAlert(e.Title, e.Message, e.Cancel);
                    e.ResultTaskCompletion.TrySetResult(false);
                }
                else
                {
                    e.ResultTaskCompletion.TrySetResult(await MainPage.DisplayAlert(e.Title, e.Message, e.Accept, e.Cancel));
                }
            });
        }

        /// <summary>
        /// Navigation may be asked for from any thread; the views change on the main one.
        /// </summary>
        private static Task OnMainThread(Func<Task> action)
            => Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(action) : action();

        private object TopViewModel => _layers.Children.LastOrDefault()?.BindingContext ?? CurrentContent;

        private async Task WaitUiAsync()
        {
            var tasks = _uiSuspendTasks.ToArray();
            _uiSuspendTasks.Clear();
            await Task.WhenAll(tasks);
        }

        private View CreateView(object viewModel)
        {
            var view = ViewSelector?.SelectView(viewModel);
            if (view != null)
                view.BindingContext = viewModel;
            return view;
        }

        private void ShowRoot(object viewModel)
        {
            RemoveLayers(_layers.Children.Count);
            var view = CreateView(viewModel);
            if (view != null)
                _layers.Children.Add(view);
        }

        private void RemoveLayers(int count)
        {
            for (var i = 0; i < count; i++)
            {
                var view = _layers.Children[_layers.Children.Count - 1];
                _layers.Children.Remove(view);
                (view as IDisposable)?.Dispose();
            }
        }

        public override void Dispose()
        {
            var navigation = (ViewNavigation)ViewNavigation.Instance;
            navigation.OnNavigate -= Navigation_OnNavigate;
            navigation.OnNavigateOver -= Navigation_OnNavigateOver;
            navigation.OnBackToRoot -= Navigation_OnBackToRoot;
            navigation.OnBackward -= Navigation_OnBackward;
            navigation.OnDisplayAlert -= Navigation_OnDisplayAlert;
            RemoveLayers(_layers.Children.Count);

            base.Dispose();
        }
    }
}
