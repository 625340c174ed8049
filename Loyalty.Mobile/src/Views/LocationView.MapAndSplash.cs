/*
 * Builds two of LocationView's views in code and wires up their bindings.
 * MapTemplate.LoadDataTemplate creates a new CustomMap. Its state comes from the inherited binding
 * context and from an ancestor StoresViewModel, and several of its command properties are pushed
 * back into those view models. SplashTemplate.LoadDataTemplate creates a ModernEmptySplashView
 * whose visibility and opacity are driven by a data trigger on IsSplashVisible. LocationTemplate
 * carries only its fields here.
 */
using System;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        private sealed partial class MapTemplate
        {
            /// <summary>
            /// Each call returns a fresh CustomMap with its own NameScope, so the "CustomMap" name
            /// registered below is unique within that instance.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var customMap = new CustomMap();
                var nameScope = new NameScope();
                NameScope.SetNameScope(customMap, nameScope);
                ((INameScope)nameScope).RegisterName("CustomMap", customMap);
                // A StyleId that is already set is kept; the name is only a fallback.
                if (customMap.StyleId == null)
                    customMap.StyleId = "CustomMap";
                customMap.SetValue(Element.AutomationIdProperty, "LocationTemplateCustomMap");

                // The map's binding context becomes the inherited context's
                // StoreLocationViewModel, read once. Every later binding without an explicit
                // source therefore resolves against that object, not the page's context.
                customMap.SetBinding(BindableObject.BindingContextProperty,
                    new Binding("StoreLocationViewModel", BindingMode.OneTime));
                // Height is read once from the nearest ContentView ancestor, so later resizes of
                // that view do not change the map's requested height.
                customMap.SetBinding(VisualElement.HeightRequestProperty,
                    new Binding("Height", BindingMode.OneTime, source: FindAncestor(typeof(ContentView))));
                customMap.SetBinding(CustomMap.IsStoreNameAvailableProperty,
                    new Binding("IsStoreNameAvailable", BindingMode.OneWay, source: FindAncestor(typeof(StoresViewModel))));
                customMap.SetBinding(CustomMap.StoresProperty,
                    new Binding("Stores", BindingMode.OneWay, source: FindAncestor(typeof(StoresViewModel))));
                customMap.SetBinding(CustomMap.DisplayStorePropertiesCommandProperty,
                    new Binding("DisplayStorePropertiesCommand", BindingMode.OneTime, source: FindAncestor(typeof(StoresViewModel))));
                // OneWayToSource writes the map's command value into the view model property. This
                // lets the view model invoke the map; the map reads nothing back.
                customMap.SetBinding(CustomMap.DisplayStoreOnMapCommandProperty,
                    new Binding("DisplayStoreOnMapCommand", BindingMode.OneWayToSource));
                customMap.SetBinding(CustomMap.DisplayUserOnMapCommandProperty,
                    new Binding("DisplayUserOnMapCommand", BindingMode.OneWayToSource));
                customMap.SetBinding(CustomMap.RequestLocationPermissionsCommandProperty,
                    new Binding("RequestLocationPermissionsCommand", BindingMode.OneTime));
                // Same direction as above, but the command lands on the ancestor StoresViewModel
                // rather than on StoreLocationViewModel.
                customMap.SetBinding(CustomMap.ChangeStoreFavoriteStatusCommandProperty,
                    new Binding("ChangeStoreFavoriteStatusCommand", BindingMode.OneWayToSource, source: FindAncestor(typeof(StoresViewModel))));
                customMap.SetBinding(CustomMap.ShowOnlyFavoriteStoresCommandProperty,
                    new Binding("ShowOnlyFavoriteStoresCommand", BindingMode.OneWayToSource, source: FindAncestor(typeof(StoresViewModel))));
                customMap.SetBinding(CustomMap.IsLocationEnabledProperty,
                    new Binding("IsLocationEnabled", BindingMode.OneWay));
                return customMap;
            }

            /// <summary>
            /// Because AncestorType is set and no Mode is given, the extension picks the mode from
            /// the type. A non-Element type such as StoresViewModel matches the first ancestor
            /// whose binding context is of that type, while ContentView matches the element itself.
            /// </summary>
            private static RelativeBindingSource FindAncestor(Type ancestorType)
            {
                var relativeSource = new RelativeSourceExtension { AncestorType = ancestorType };
                return ((IMarkupExtension<RelativeBindingSource>)relativeSource).ProvideValue(null);
            }
        }

        private sealed class SplashTemplate
        {
            internal object[] parentValues;
            internal LocationView root;

            public SplashTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                var splashView = new ModernEmptySplashView();
                var nameScope = new NameScope();
                NameScope.SetNameScope(splashView, nameScope);
                ((INameScope)nameScope).RegisterName("ModernEmptySplashView", splashView);
                if (splashView.StyleId == null)
                    splashView.StyleId = "ModernEmptySplashView";
                // Places the splash in the third row of the enclosing grid.
                splashView.SetValue(Grid.RowProperty, 2);
                splashView.SetBinding(ModernEmptySplashView.CustomerProviderProperty,
                    new Binding("CustomerProvider", BindingMode.OneTime));

                // The trigger enters when IsSplashVisible matches "True" and exits when it stops
                // matching.
                var splashTrigger = new DataTrigger(typeof(ModernEmptySplashView))
                {
                    Binding = new Binding("IsSplashVisible", BindingMode.OneWay),
                    Value = "True"
                };
                // On enter the view is made visible first, so the fade from 0 to 1 below is
                // actually seen.
                splashTrigger.EnterActions.Add(new VisibilityAction
                {
                    SourceVisibility = false,
                    TargetVisibility = true
                });
                splashTrigger.EnterActions.Add(new ViewOpacityAnimation
                {
                    SourceOpacity = 0d,
                    TargetOpacity = 1d,
                    Duration = 150d
                });
                // On exit the order is reversed: the view fades out first.
                splashTrigger.ExitActions.Add(new ViewOpacityAnimation
                {
                    SourceOpacity = 1d,
                    TargetOpacity = 0d,
                    Duration = 150d
                });
                // The Delay equals the fade's Duration of 150, so the view is hidden only once the
                // fade has finished rather than disappearing abruptly.
                splashTrigger.ExitActions.Add(new VisibilityAction
                {
                    SourceVisibility = true,
                    TargetVisibility = false,
                    Delay = 150d
                });
                splashView.Triggers.Add(splashTrigger);
                return splashView;
            }
        }

        private sealed partial class LocationTemplate
        {
            internal object[] parentValues;
            internal LocationView root;

            public LocationTemplate()
            {
            }
        }
    }
}
