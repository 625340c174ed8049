/*
 * Tests of the Xamarin.Forms view layer. Most of them cover navigation: ViewNavigation.Instance
 * resolves a model by type from an Autofac container and shows its view as a layer in a
 * NavigatableView host. The constructor builds that container for every test, with RootModel and
 * OverModel registered in it, and puts it on ServiceProvider.Instance. The host's content Grid
 * holds one view per layer, lowest first, and each view comes from TestSelector with its model as
 * binding context. The other tests drive converters, trigger actions, a wrapping label, a picker,
 * disposal of a receipt view and an event-to-command behavior.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Behaviors;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.Views.Selectors;
using Xamarin.Forms;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    public class ViewsTests
    {
        public class RootModel { }
        public class OverModel { }

        /// <summary>
        /// Records its Dispose, so a test can see that a covered view was dropped.
        /// </summary>
        private class TestView : DisposableView
        {
            public bool IsDisposed { get; private set; }
            public override void Dispose() { IsDisposed = true; base.Dispose(); }
        }

        /// <summary>
        /// Gives a new TestView for any model, so every layer can be checked for disposal.
        /// </summary>
        private class TestSelector : TemplatedViewSelector
        {
            public override View SelectView(object item) => new TestView();
        }

        public ViewsTests()
        {
            TestPlatformServices.Install();
            var builder = new ContainerBuilder();
            builder.RegisterType<RootModel>();
            builder.RegisterType<OverModel>();
            ServiceProvider.Instance.LifetimeScope = builder.Build();
        }

        /// <summary>
        /// One shared navigation object for all tests; it reaches the host created in each test.
        /// </summary>
        private static IViewNavigation Navigation => ViewNavigation.Instance;

        /// <summary>
        /// The host passes each model it navigates to into the optional callback.
        /// </summary>
        private static NavigatableView CreateHost(Action<object> handleNavigation = null) => new NavigatableView
        {
            ViewSelector = new TestSelector(),
            HandleNavigationCommand = new Command(x => handleNavigation?.Invoke(x))
        };

        /// <summary>
        /// Index 0 is the root and each later index lies over the one before it.
        /// </summary>
        private static View[] Layers(NavigatableView host) => ((Grid)host.Content).Children.ToArray();

        [Fact]
        public async Task NavigateResolvesTheModelByTypeAndShowsItsViewAsTheRoot()
        {
            object handled = null, prepared = null;
            var host = CreateHost(x => handled = x);
            try
            {
                // Navigate returns at once, and the prepare callback, the host's current content,
                // the navigation command and the single layer all get the same new model.
                var model = Navigation.Navigate<RootModel>(x => { prepared = x; return Task.CompletedTask; });

                Assert.IsType<RootModel>(model);
                Assert.Same(model, host.CurrentContent);
                Assert.Same(model, handled);
                Assert.Same(model, prepared);
                Assert.Same(model, Assert.Single(Layers(host)).BindingContext);

                var over = await Navigation.NavigateOverAsync<OverModel>();
                var overView = (TestView)Layers(host)[1];
                // Navigating to a root type again replaces both layers with a newly resolved model
                // and disposes the view that lay over the root.
                var second = await Navigation.NavigateAsync<RootModel>();

                Assert.NotSame(model, second);
                Assert.Same(second, Assert.Single(Layers(host)).BindingContext);
                Assert.True(overView.IsDisposed);
            }
            finally
            {
                // Disposed in finally, so a failed assertion still releases the host.
                host.Dispose();
            }
        }

        [Fact]
        public async Task NavigateOverStacksViewsAndBackwardNeverRemovesTheRoot()
        {
            var host = CreateHost();
            try
            {
                var root = Navigation.Navigate<RootModel>();
                var first = await Navigation.NavigateOverAsync<OverModel>();
                var second = await Navigation.NavigateOverAsync<OverModel>();

                Assert.Equal(new[] { root, first, second }, Layers(host).Select(x => x.BindingContext));

                // Backward by one removes the top layer and returns the model now on top.
                Assert.Same(first, await Navigation.BackwardAsync(1));
                Assert.Equal(2, Layers(host).Length);

                // Asking for five steps with only two over the root stops at the root.
                Assert.Same(root, await Navigation.BackwardAsync(5));
                Assert.Same(root, Assert.Single(Layers(host)).BindingContext);
            }
            finally
            {
                host.Dispose();
            }
        }

        [Fact]
        public async Task BackToRootAndANewSelectedTabDropEverythingOverTheRoot()
        {
            var host = CreateHost();
            try
            {
                var root = Navigation.Navigate<RootModel>();
                await Navigation.NavigateOverAsync<OverModel>();
                await Navigation.NavigateOverAsync<OverModel>();

                // BackToRoot removes both layers over the root in a single step.
                Assert.Same(root, Navigation.BackToRoot());
                Assert.Same(root, Assert.Single(Layers(host)).BindingContext);

                await Navigation.NavigateOverAsync<OverModel>();
                var tab = new RootModel();
                // Setting CurrentContent directly, as a tab selection does, leaves only the new
                // model's layer.
                host.CurrentContent = tab;
                Assert.Same(tab, Assert.Single(Layers(host)).BindingContext);
            }
            finally
            {
                host.Dispose();
            }
        }

        [Fact]
        public void ConvertersConvert()
        {
            var culture = CultureInfo.InvariantCulture;
            // The int 1 and the string "1" count as equal; Inverse flips the result.
            Assert.Equal(true, new ValuesEqualConverter { Value = "1" }.Convert(1, typeof(bool), null, culture));
            Assert.Equal(false, new ValuesEqualConverter { Value = "1", Inverse = true }.Convert(1, typeof(bool), null, culture));
            Assert.Equal("05.03.2021 14:07", new OfDataConverter { IsTimeAvailable = true }.Convert(new DateTime(2021, 3, 5, 14, 7, 0), typeof(string), null, culture));
            Assert.Equal("Новое", new FirstCharIsUpperCaseConverter().Convert("новое", typeof(string), null, culture));
            // A value that is not a string comes back unchanged.
            Assert.Equal(2.5m, new StringToUpperCaseConverter().Convert(2.5m, typeof(string), null, culture));
            Assert.Equal(false, new DecimalMoreThanZeroConverter().Convert(0m, typeof(bool), null, culture));
            Assert.Equal(true, new DoubleMoreThanZeroConverter().Convert(0.1, typeof(bool), null, culture));
        }

        /// <summary>
        /// The trigger binds to the element's own context, so setting that context to true enters
        /// it and runs the action.
        /// </summary>
        private static void Fire(VisualElement element, TriggerAction action)
        {
            var trigger = new DataTrigger(element.GetType()) { Binding = new Binding("."), Value = true };
            trigger.EnterActions.Add(action);
            element.Triggers.Add(trigger);
            element.BindingContext = true;
        }

        /// <summary>
        /// Polls at most 200 times, 10 ms apart, about two seconds in all, and returns without
        /// failing; the caller's assertion decides the result.
        /// </summary>
        private static async Task WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(10);
        }

        [Fact]
        public async Task VisibilityActionShowsTheSourceStateThenTheTargetAfterTheDelay()
        {
            var label = new Label { IsVisible = false };
            // The label starts hidden, so the visible state seen right after Fire is the action's
            // source state; the target follows after 100 ms.
            Fire(label, new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 100 });

            Assert.True(label.IsVisible);
            await WaitUntil(() => !label.IsVisible);
            Assert.False(label.IsVisible);
        }

        [Fact]
        public async Task ViewOpacityAnimationFadesTheTargetViewNotTheTriggeringOne()
        {
            var target = new BoxView();
            var sender = new Label();
            // The animation runs on the target container's view, not on the label whose trigger
            // fires it.
            Fire(sender, new ViewOpacityAnimation
            {
                SourceOpacity = 1, TargetOpacity = 0, Duration = 50,
                TargetContainer = new TargetViewBindableContainer { TargetView = target }
            });

            await WaitUntil(() => target.Opacity == 0);
            Assert.Equal(0, target.Opacity);
            Assert.Equal(1, sender.Opacity);
        }

        [Fact]
        public void WrapRuleLabelBreaksAWordOnceAtItsSign()
        {
            // Every text measures 100 wide here, so 25 fits four of the word's sixteen letters a line.
            var testLabel = new Label();
            // The label given as TestLabel is marked platform-enabled through reflection before it
            // is used.
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(testLabel, true);
            var label = new WrapRuleLabel { WrapSign = "*", WrapText = "Любимые*категории", WidthConstraint = 25, TestLabel = testLabel };

            // At width 25 the word cannot stay on one line, so it breaks once at the sign, which
            // becomes a hyphen.
            label.Layout(new Rectangle(0, 0, 25, 40));

            Assert.Equal("Любимые-категории", label.Text);
        }

        [Fact]
        public void ModernPickerTakesItsItemsFromAQueryAndOffersTheFirst()
        {
            // Path names the property the picker reads from each item.
            var picker = new ModernPicker { Path = nameof(PropertyValueViewModel.Name) };

            // The items are a lazy Select query, not a list, and the first of them is offered.
            picker.ItemsSource = new[] { "Ташкент", "Самарканд" }.Select(x => new PropertyValueViewModel { Name = x });

            Assert.Equal("Ташкент", ((PropertyValueViewModel)picker.CurrentlySelectedItem).Name);
        }

        /// <summary>
        /// Record.Exception returns null when Dispose throws nothing.
        /// </summary>
        [Fact]
        public async Task AReceiptLeftBeforeItsFirstLayoutIsDisposed()
        {
            // Off xunit's context, which waits for async handlers: the panels' wait for a first layout that never comes here.
            Assert.Null(await Task.Run(() => Record.Exception(() => new BuyView().Dispose())));
        }

        [Fact]
        public void EventToCommandBehaviorPassesTheConvertedEventToTheCommand()
        {
            object received = null;
            var grid = new Grid();
            // HeightArgsConverter turns the SizeChanged event into the element's height.
            grid.Behaviors.Add(new EventToCommandBehavior
            {
                EventName = nameof(VisualElement.SizeChanged),
                Command = new Command(x => received = x),
                Converter = new HeightArgsConverter()
            });

            // Laying the grid out at 100 by 40 changes its size and raises the event, so the
            // command receives 40.
            grid.Layout(new Rectangle(0, 0, 100, 40));

            Assert.Equal(40d, received);
        }
    }
}
