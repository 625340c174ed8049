/*
 * Hosts a map with a location-permissions panel, and exposes bindable properties so a page can
 * supply the store list, a nullable location-enabled flag and the commands the map's controls run.
 * Changes to IsLocationEnabled go through a static callback that fades the permissions panel in or
 * out with ShiftOpacityTo, and once the fade finishes, sets whether the map shows the user.
 * Dispose clears the map's behaviors and drops the Stores binding before the base disposal runs.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.Views.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomMap : DisposableView
    {
        #region Properties

        /// <summary>
        /// The store collection has no change callback, so reassigning it triggers nothing in this
        /// class itself.
        /// </summary>
        public static readonly BindableProperty StoresProperty = BindableProperty.Create(
            nameof(Stores),
            typeof(IEnumerable<StoreInfoViewModel>),
            typeof(CustomMap));

        public static readonly BindableProperty DisplayStorePropertiesCommandProperty = BindableProperty.Create(
            nameof(DisplayStorePropertiesCommand),
            typeof(ICommand),
            typeof(CustomMap));

        public static readonly BindableProperty DisplayStoreOnMapCommandProperty = BindableProperty.Create(
            nameof(DisplayStoreOnMapCommand),
            typeof(ICommand),
            typeof(CustomMap));

        public static readonly BindableProperty DisplayUserOnMapCommandProperty = BindableProperty.Create(
            nameof(DisplayUserOnMapCommand),
            typeof(ICommand),
            typeof(CustomMap));

        public static readonly BindableProperty CommonStoreViewCommandProperty = BindableProperty.Create(
            nameof(CommonStoreViewCommand),
            typeof(ICommand),
            typeof(CustomMap));

        public static readonly BindableProperty RequestLocationPermissionsCommandProperty = BindableProperty.Create(
                  nameof(RequestLocationPermissionsCommand),
                  typeof(ICommand),
                  typeof(CustomMap));

        /// <summary>
        /// The flag is nullable so that three states can be told apart: null, false and true; each
        /// one takes its own branch in the change callback.
        /// </summary>
        public static readonly BindableProperty IsLocationEnabledProperty = BindableProperty.Create(
                  nameof(IsLocationEnabled),
                  typeof(bool?),
                  typeof(CustomMap),
                  propertyChanged: IsLocationEnabledPropertyChanged);

        public static readonly BindableProperty IsStoreNameAvailableProperty = BindableProperty.Create(
            nameof(IsStoreNameAvailable),
            typeof(bool),
            typeof(CustomMap));

        public static readonly BindableProperty ChangeStoreFavoriteStatusCommandProperty = BindableProperty.Create(
                  nameof(ChangeStoreFavoriteStatusCommand),
                  typeof(ICommand),
                  typeof(CustomMap));

        public static readonly BindableProperty ShowOnlyFavoriteStoresCommandProperty = BindableProperty.Create(
                  nameof(ShowOnlyFavoriteStoresCommand),
                  typeof(ICommand),
                  typeof(CustomMap));

        public IEnumerable<StoreInfoViewModel> Stores
        {
            get => (IEnumerable<StoreInfoViewModel>)this.GetValue(StoresProperty);
            set => this.SetValue(StoresProperty, value);
        }

        public ICommand DisplayStorePropertiesCommand
        {
            get => (ICommand)this.GetValue(DisplayStorePropertiesCommandProperty);
            set => this.SetValue(DisplayStorePropertiesCommandProperty, value);
        }

        public ICommand DisplayStoreOnMapCommand
        {
            get => (ICommand)this.GetValue(DisplayStoreOnMapCommandProperty);
            set => this.SetValue(DisplayStoreOnMapCommandProperty, value);
        }

        public ICommand DisplayUserOnMapCommand
        {
            get => (ICommand)this.GetValue(DisplayUserOnMapCommandProperty);
            set => this.SetValue(DisplayUserOnMapCommandProperty, value);
        }

        public ICommand CommonStoreViewCommand
        {
            get => (ICommand)this.GetValue(CommonStoreViewCommandProperty);
            set => this.SetValue(CommonStoreViewCommandProperty, value);
        }

        public ICommand RequestLocationPermissionsCommand
        {
            get => (ICommand)this.GetValue(RequestLocationPermissionsCommandProperty);
            set => this.SetValue(RequestLocationPermissionsCommandProperty, value);
        }

        /// <summary>
        /// Runs on every value change; it only drives the panel's opacity and visibility and the
        /// map's IsShowingUser flag, and returns nothing.
        /// </summary>
        private static void IsLocationEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast can fail only if the property is set on some other object, in which case
            // the method does nothing.
            var instance = bindable as CustomMap;

            if (instance is null)
            {
                return;
            }

            // The property's type is bool?, so this branch is taken when the value becomes null.
            // The panel fades from 1 to 0, and then it is hidden and the user's position is turned
            // off, whatever was shown before.
            if (!(newValue is bool boolNewValue))
            {
                instance.PermissionsStackLayout.ShiftOpacityTo(
                    1.0,
                    0,
                    factor: 1, setter: opacity => instance.PermissionsStackLayout.Opacity = opacity,
                    finished: () =>
                    {
                        instance.PermissionsStackLayout.IsVisible = false;
                        instance.Map.IsShowingUser = false;
                    });

                return;
            }

            // On iOS the panel is made visible and faded in from 0 to 1 for both true and false,
            // and only the user's position on the map follows the new value.
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                instance.PermissionsStackLayout.IsVisible = true;

                instance.PermissionsStackLayout.ShiftOpacityTo(
                    0,
                    1.0,
                    factor: 1, setter: opacity => instance.PermissionsStackLayout.Opacity = opacity,
                    finished: () => instance.Map.IsShowingUser = boolNewValue);
            }
            else
            {
                // The panel must be visible before it fades in. When the value is true it is
                // already on screen and only fades out.
                if (boolNewValue.Equals(false))
                {
                    instance.PermissionsStackLayout.IsVisible = true;
                }

                // Example: true gives start 1 and end 0, so the panel fades out, is then hidden,
                // and the user is shown; false gives 0 to 1, the panel stays visible and the user
                // is not shown.
                var startOpacity = boolNewValue ? 1 : 0;
                var endOpacity = boolNewValue ? 0 : 1;

                instance.PermissionsStackLayout.ShiftOpacityTo(
                    startOpacity,
                    endOpacity,
                    factor: 1, setter: opacity => instance.PermissionsStackLayout.Opacity = opacity,
                    finished: () =>
                    {
                        instance.PermissionsStackLayout.IsVisible = !boolNewValue;
                        instance.Map.IsShowingUser = boolNewValue;
                    });
            }
        }

        /// <summary>
        /// Getter and setter go through the bindable property store, so setting this property fires
        /// IsLocationEnabledPropertyChanged.
        /// </summary>
        public bool? IsLocationEnabled
        {
            get => (bool?)this.GetValue(IsLocationEnabledProperty);
            set => this.SetValue(IsLocationEnabledProperty, value);
        }

        public bool IsStoreNameAvailable
        {
            get => (bool)this.GetValue(IsStoreNameAvailableProperty);
            set => this.SetValue(IsStoreNameAvailableProperty, value);
        }

        public ICommand ChangeStoreFavoriteStatusCommand
        {
            get => (ICommand)this.GetValue(ChangeStoreFavoriteStatusCommandProperty);
            set => this.SetValue(ChangeStoreFavoriteStatusCommandProperty, value);
        }

        public ICommand ShowOnlyFavoriteStoresCommand
        {
            get => (ICommand)this.GetValue(ShowOnlyFavoriteStoresCommandProperty);
            set => this.SetValue(ShowOnlyFavoriteStoresCommandProperty, value);
        }

        #endregion

        public CustomMap()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Detaches the map's behaviors and the store binding first, so that base.Dispose runs
        /// after this view has stopped reacting to the map and to its binding source.
        /// </summary>
        public override void Dispose()
        {
            // Removing every behavior unhooks whatever those behaviors attached to the map.
            Map.Behaviors.Clear();

            // Only the Stores binding is removed here; the command and flag bindings stay in
            // place.
            RemoveBinding(StoresProperty);

            base.Dispose();
        }
    }
}
