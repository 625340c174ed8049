/*
 * Lets the user pick a store from a map or from a list, and fades the list in or out when
 * SelectedMode changes. The constructor binds SelectStoreCommand and SelectedMode to same-named
 * properties of the binding context. A store chosen through the map behavior's Selected event or
 * by tapping a list item goes to SelectStore. SelectStore raises OnSelected and then runs
 * SelectStoreCommand with that store. Dispose detaches the map handlers and bindings before the
 * base disposal.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.Views.Args;
using Loyalty.Mobile.Views.Extensions;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StorePicker : DisposableView
	{
		public static readonly BindableProperty PresentationModeItemTemplateProperty = BindableProperty.Create(propertyName: "PresentationModeItemTemplate", returnType: typeof(DataTemplate), declaringType: typeof(StorePicker), defaultValue: default(DataTemplate), defaultBindingMode: BindingMode.OneWay, propertyChanged: default);
		public static readonly BindableProperty SelectStoreCommandProperty = BindableProperty.Create(propertyName: "SelectStoreCommand", returnType: typeof(ICommand), declaringType: typeof(StorePicker), defaultValue: default(ICommand), defaultBindingMode: BindingMode.OneWay, propertyChanged: default);
		public static readonly BindableProperty SelectedModeProperty = BindableProperty.Create(propertyName: "SelectedMode", returnType: typeof(string), declaringType: typeof(StorePicker), defaultValue: default(string), defaultBindingMode: BindingMode.OneWay, propertyChanged: SelectedModePropertyChanged);

		/// <summary>
		/// Шаблон элемента
		/// </summary>
		public DataTemplate PresentationModeItemTemplate
		{
			get => (DataTemplate)GetValue(PresentationModeItemTemplateProperty);
			set => SetValue(PresentationModeItemTemplateProperty, value);
		}

		/// <summary>
		/// Действие
		/// </summary>
		public ICommand SelectStoreCommand
		{
			get => (ICommand)GetValue(SelectStoreCommandProperty);
			set => SetValue(SelectStoreCommandProperty, value);
		}

		/// <summary>
		/// Выбранный режим
		/// </summary>
		private static void SelectedModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// The change is ignored while the old value is null, so the first value set from null
			// toggles nothing and the list keeps its current visibility.
			if (bindable is StorePicker view && newValue is string mode && oldValue != null)
			{
				// When the mode matches the localized List string, the list is shown and then
				// faded from 0 to 1. Any other mode fades it from 1 to 0 and hides it only when
				// the animation finishes, so it stays visible during the fade.
				if (mode.Equals(AppResources.List))
				{
					view.CollectionStoreListView.IsVisible = true;

					view.CollectionStoreListView.AnimateDoubleTo(source: 0, target: 1, factor: 1, setter: (x) => view.CollectionStoreListView.Opacity = x);
				}
				else
				{
					view.CollectionStoreListView.AnimateDoubleTo(source: 1, target: 0, factor: 1, setter: (x) => view.CollectionStoreListView.Opacity = x, finished: () =>
					{
						view.CollectionStoreListView.IsVisible = false;
					});
				}
			}
		}

		/// <summary>
		/// Выбранный режим
		/// </summary>
		public string SelectedMode
		{
			get => (string)GetValue(SelectedModeProperty);
			set => SetValue(SelectedModeProperty, value);
		}

		public event EventHandler? OnSelected;

		public StorePicker()
		{
			InitializeComponent();

			// OneTime means later property changes of the command on the binding context are not
			// picked up. OneWay lets each mode change reach SelectedModePropertyChanged.
			SetBinding(targetProperty: SelectStoreCommandProperty, binding: new Binding("SelectStoreCommand", BindingMode.OneTime));
			SetBinding(targetProperty: SelectedModeProperty, binding: new Binding("SelectedMode", BindingMode.OneWay));
		}

		private void StorePickerMapBehavior_Selected(object sender, StoreOnMapSelectedArgs e)
		{
			SelectStore(selected: e.SelectedStore);
		}

		private void CollectionStore_Tapped(object sender, EventArgs e)
		{
			// Taps whose parameter is not a StoreInfoViewModel are ignored.
			if (e is TappedEventArgs tappedEventArgs && tappedEventArgs.Parameter is StoreInfoViewModel storeInfoViewModel)
			{
				SelectStore(selected: storeInfoViewModel);
			}
		}

		private void SelectStore(StoreInfoViewModel selected)
		{
			// OnSelected fires before the command runs, and either step is skipped when it is
			// null.
			OnSelected?.Invoke(sender: this, e: EventArgs.Empty);
			SelectStoreCommand?.Execute(parameter: selected);
		}

		public override void Dispose()
		{
			// ToList copies the behaviors so the loop does not enumerate the live collection.
			Map.Behaviors.ToList().ForEach(x =>
			{
				if (x is Behaviors.StorePickerMapBehavior storePickerMapBehavior)
				{
					storePickerMapBehavior.Selected -= StorePickerMapBehavior_Selected;
				}
			});

			RemoveBinding(property: PresentationModeItemTemplateProperty);
			RemoveBinding(property: SelectStoreCommandProperty);
			RemoveBinding(property: SelectedModeProperty);

			base.Dispose();
		}
	}
}
