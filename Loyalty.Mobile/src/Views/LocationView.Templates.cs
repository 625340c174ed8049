/*
 * Builds in code the store locator pieces of LocationView: a set of loader objects, each returning
 * one template or view from LoadDataTemplate, and builders for the store list cell, the
 * selected-store details panel and the filter panel. The builders take view-model members from the
 * nearest ancestor whose BindingContext is a StoresViewModel and store fields from their own
 * context, so they must sit under a view bound to that view model. Each panel binds its visibility
 * TwoWay to a page property, and that is how the page opens and closes it.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        private LocationView View;
        private Label TitleLabel;
        private Grid RootGrid;
        private ContentView StoreLocationContentView;
        private ContentView StoreCollectionContentView;
        private ContentView SplashContentView;
        private NonBorderedEntry SearchEntry;
        /// <summary>
        /// Despite its name this field is a SwitchView, not the CustomToolbar class.
        /// </summary>
        private SwitchView CustomToolbar;
        private ModernActivityIndicatorView ModernActivityIndicatorView;

        /// <summary>
        /// Each loader gets the owning page in root and returns one template or view from
        /// LoadDataTemplate; those that build through root need it set first.
        /// </summary>
        private abstract class TemplateLoader
        {
            internal LocationView root;
            internal object[] parentValues;
            internal abstract object LoadDataTemplate();
        }

        private sealed class NameAvailableStoreTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.LoadDataTemplate();
        }

        private sealed class NameUnavailableStoreTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Built by a new factory each time, without the page.
            /// </summary>
            internal override object LoadDataTemplate() => new NameUnavailableStoreTemplateFactory().LoadDataTemplate();
        }

        private sealed class StoreItemCollectionTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateStoreItemCell();
        }

        private sealed class StoreDataTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateStoreDetailView();
        }

        private sealed class SearchTemplateLoader : TemplateLoader
        {
            // Nothing reads SearchTemplate: the page builds its search entry in place.
            internal override object LoadDataTemplate() => null;
        }

        private sealed class FilterTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateStoreFilterView();
        }

        private sealed class LocationPickerTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Hands root and parentValues to a new LocationPickerTemplate and returns what its
            /// LoadDataTemplate gives.
            /// </summary>
            internal override object LoadDataTemplate() => new LocationPickerTemplate { root = root, parentValues = parentValues }.LoadDataTemplate();
        }

        private sealed partial class LocationPickerTemplate
        {
            /// <summary>
            /// Filled by LocationPickerTemplateLoader just before LoadDataTemplate is called.
            /// </summary>
            internal LocationView root;
            internal object[] parentValues;
        }

        private sealed class StoreCollectionTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateCollectionStoreListView();
        }

        private sealed class StoreLocationTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// The map template is built without the page's root.
            /// </summary>
            internal override object LoadDataTemplate() => new MapTemplate().LoadDataTemplate();
        }

        private sealed class SplashTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Passes root and parentValues on to a new SplashTemplate, as the location picker
            /// loader does.
            /// </summary>
            internal override object LoadDataTemplate() => new SplashTemplate { root = root, parentValues = parentValues }.LoadDataTemplate();
        }

        private sealed class ChapterItemTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => new ChapterItemTemplateFactory().LoadDataTemplate();
        }

        /// <summary>
        /// A store row of the list: the name-available or name-unavailable store template, as the
        /// settings say; a tap shows the store's details.
        /// </summary>
        private ViewCell CreateStoreItemCell()
        {
            // FillAndExpand lets the row take the list's full width; the triggers below choose
            // which store template it shows.
            var content = new ContentView { HorizontalOptions = LayoutOptions.FillAndExpand };
            // Bindings on this source read the StoresViewModel from the nearest ancestor whose
            // BindingContext has that type, while plain bindings read the store item.
            var storesViewModel = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoresViewModel));
            // There is one trigger for each boolean value, so whichever value IsStoreNameAvailable
            // holds, exactly one trigger sets the ControlTemplate; the value is read once.
            foreach (var isNameAvailable in new[] { true, false })
            {
                var trigger = new DataTrigger(typeof(ContentView))
                {
                    Binding = new Binding(nameof(StoresViewModel.IsStoreNameAvailable), BindingMode.OneTime, source: storesViewModel),
                    Value = isNameAvailable
                };
                // The templates are looked up in the page's Resources when the cell is built, so a
                // missing key throws there, not when the trigger fires.
                trigger.Setters.Add(new Setter
                {
                    Property = TemplatedView.ControlTemplateProperty,
                    Value = Resources[isNameAvailable ? "NameAvailableStoreTemplate" : "NameUnavailableStoreTemplate"]
                });
                content.Triggers.Add(trigger);
            }

            var tap = new TapGestureRecognizer();
            // The tap passes the row's store item to DisplayStorePropertiesCommand; the parameter
            // binding follows the cell's context.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(StoresViewModel.DisplayStorePropertiesCommand), BindingMode.OneTime, source: storesViewModel));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            content.GestureRecognizers.Add(tap);
            // Wrapped in a ViewCell, the row form ListView needs.
            return new ViewCell { View = content };
        }

        /// <summary>
        /// The slide-up details of the selected store: name, address (a tap shows it on the map),
        /// the favourite toggle, the working mode, the other properties and the route link.
        /// </summary>
        private View CreateStoreDetailView()
        {
            // The panel's BindingContext is the selected store (set below), so plain bindings read
            // store fields and view-model members go through this ancestor source.
            var storesViewModel = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoresViewModel));

            // Input-transparent so taps on the name reach the head layout's map tap; shown only
            // when store names are available.
            var nameLabel = new Label { InputTransparent = true };
            nameLabel.SetBinding(IsVisibleProperty, new Binding(nameof(StoresViewModel.IsStoreNameAvailable), BindingMode.OneTime, source: storesViewModel));
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneTime));
            nameLabel.SetDynamicResource(StyleProperty, "16SpecificColorRegularLabelStyle");

            // The address line joins a translated caption, a colon and the store's address, the
            // address drawn in SpecificColor.
            var addressSpan = new Span();
            addressSpan.SetBinding(Span.TextProperty, new Binding("Address", BindingMode.OneTime));
            addressSpan.SetDynamicResource(Span.TextColorProperty, "SpecificColor");
            var addressCaptionSpan = new Span();
            addressCaptionSpan.SetBinding(Span.TextProperty, Translate("Address"));
            var addressLabel = new Label
            {
                InputTransparent = true,
                FormattedText = new FormattedString { Spans = { addressCaptionSpan, new Span { Text = ": " }, addressSpan } }
            };
            addressLabel.SetDynamicResource(StyleProperty, "16CaptionColorRegularLabelStyle");

            var headLayout = new StackLayout { Spacing = 10, Children = { nameLabel, addressLabel } };
            // A tap anywhere on the name and address sends the store to DisplayStoreOnMapCommand.
            var mapTap = new TapGestureRecognizer();
            mapTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(StoresViewModel.DisplayStoreOnMapCommand), source: storesViewModel));
            mapTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
            headLayout.GestureRecognizers.Add(mapTap);

            var favoriteButton = new CustomToggleButton
            {
                InsetPadding = new Thickness(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                UnselectedImageSource = PlatformImage("Images/star_gray_unselected.png", "star_gray_unselected.png"),
                SelectedImageSource = PlatformImage("Images/star_green_selected.png", "star_green_selected.png")
            };
            // OneWay, so a flip of IsToggled inside the button is not written to IsFavorite; the
            // store changes only through SetFavoriteCommand, which gets the store as its
            // parameter.
            favoriteButton.SetBinding(CustomToggleButton.IsToggledProperty, new Binding("IsFavorite", BindingMode.OneWay));
            favoriteButton.SetBinding(CustomToggleButton.ToggleCommandProperty, new Binding(nameof(StoresViewModel.SetFavoriteCommand), source: storesViewModel));
            favoriteButton.SetBinding(CustomToggleButton.ToggleCommandParameterProperty, new Binding("."));

            var separator = new BoxView { HeightRequest = 1 };
            separator.SetDynamicResource(BackgroundColorProperty, "FrameBorderColor");

            var modeNameLabel = new Label();
            modeNameLabel.SetBinding(Label.TextProperty, new Binding("Mode.Name", BindingMode.OneTime));
            modeNameLabel.SetDynamicResource(StyleProperty, "16CaptionColorRegularLabelStyle");
            var modeValueLabel = new Label();
            modeValueLabel.SetBinding(Label.TextProperty, new Binding("Mode.Value", BindingMode.OneTime));
            modeValueLabel.SetDynamicResource(StyleProperty, "16CaptionColorRegularLabelStyle");
            modeValueLabel.SetDynamicResource(Label.TextColorProperty, "SpecificColor");
            var modeLayout = new StackLayout { Spacing = 0, Children = { modeNameLabel, modeValueLabel } };
            // The working-mode block is shown only when the store has a Mode; the converter gives
            // false for null.
            modeLayout.SetBinding(IsVisibleProperty, new Binding("Mode", BindingMode.OneTime, new IsNotNullOrEmptyConverter()));

            // The store's other properties (phone, parking, ...), each its name over its value, as
            // StoreView's PropertyTemplate shows them.
            var propertiesLayout = new StackLayout { Spacing = 0, Margin = new Thickness(0, 10), Padding = new Thickness(0) };
            // BindableLayout adds one name-over-value child per entry of Properties, each built by
            // the template below.
            propertiesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Properties", BindingMode.OneTime));
            BindableLayout.SetItemTemplate(propertiesLayout, new DataTemplate(() =>
            {
                var propertyName = new Label();
                propertyName.SetBinding(Label.TextProperty, new Binding("Name"));
                propertyName.SetDynamicResource(StyleProperty, "16CaptionColorRegularLabelStyle");
                var propertyValue = new Label();
                propertyValue.SetBinding(Label.TextProperty, new Binding("Value"));
                propertyValue.SetDynamicResource(StyleProperty, "16SpecificColorRegularLabelStyle");
                return new StackLayout { Spacing = 0, Margin = new Thickness(0, 5), Children = { propertyName, propertyValue } };
            }));

            var routeLabel = new Label { TextDecorations = TextDecorations.Underline };
            // The link text comes from Translate with the key ShowRoute; a tap sends the store to
            // ShowRouteRequestedCommand.
            routeLabel.SetBinding(Label.TextProperty, Translate("ShowRoute"));
            routeLabel.SetDynamicResource(StyleProperty, "16CaptionColorRegularLabelStyle");
            routeLabel.SetDynamicResource(Label.TextColorProperty, "LinkColor");
            var routeTap = new TapGestureRecognizer();
            routeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(StoresViewModel.ShowRouteRequestedCommand), BindingMode.OneTime, source: storesViewModel));
            routeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
            routeLabel.GestureRecognizers.Add(routeTap);

            // A draggable panel holding the head row with the favourite toggle, a separator line,
            // and the mode, properties and route link.
            var storeDetail = new DraggableView
            {
                IsDragEnabled = true,
                SnapType = SnapType.Down,
                Padding = new Thickness(0),
                Content = new StackLayout
                {
                    Children =
                    {
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { headLayout, favoriteButton } },
                        separator,
                        new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Children = { modeLayout, propertiesLayout, routeLabel } }
                    }
                }
            };
            // TwoWay: setting AreStoreDetailsVisible shows or hides the panel, and when the panel
            // changes ShouldBeVisible itself the page property follows.
            storeDetail.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding(nameof(AreStoreDetailsVisible), BindingMode.TwoWay, source: this));
            // Resolved against the inherited view model, so the panel's context becomes
            // SelectedStore; the OneTime bindings inside still re-read when it changes, since
            // OneTime bindings apply on each new BindingContext.
            storeDetail.SetBinding(BindingContextProperty, new Binding(nameof(StoresViewModel.SelectedStore)));
            return storeDetail;
        }

        /// <summary>
        /// The slide-up store filter: one row per filter of the stores view model.
        /// </summary>
        private DraggableView CreateStoreFilterView()
        {
            // AutomationId exposes the list to UI automation; StyleId matches the name registered
            // in the panel's name scope below.
            var storeFilterStackLayout = new StackLayout
            {
                StyleId = "StoreFilterStackLayout",
                AutomationId = "StoresPageStoreFilterStackLayout1",
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 10,
                Margin = new Thickness(0, 5),
                Padding = new Thickness(0)
            };
            // One row per entry of StoreFilters, each built by CreateLocalityFilterTemplate.
            storeFilterStackLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(StoresViewModel.StoreFilters), BindingMode.OneTime));
            BindableLayout.SetItemTemplate(storeFilterStackLayout, new DataTemplate(CreateLocalityFilterTemplate));

            var storeFilter = new DraggableView { StyleId = "StoreFilter", IsDragEnabled = true, SnapType = SnapType.Down, Padding = new Thickness(0) };
            // TwoWay with IsStoreFilterVisible, in the same way the details panel uses its flag.
            storeFilter.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding(nameof(IsStoreFilterVisible), BindingMode.TwoWay, source: this));
            // The page reacts to the panel opening and closing through these handlers.
            storeFilter.OnShow += DraggableStoreFilterView_OnShow;
            storeFilter.OnHide += DraggableStoreFilterView_OnHide;
            storeFilter.Content = storeFilterStackLayout;
            // A name scope of its own lets code find the inner list from the panel under the name
            // StoreFilterStackLayout, apart from the page's scope.
            var nameScope = new NameScope();
            NameScope.SetNameScope(storeFilter, nameScope);
            ((INameScope)nameScope).RegisterName("StoreFilterStackLayout", storeFilterStackLayout);
            return storeFilter;
        }
    }
}
