/*
 * Builds the notifications screen in code: InitializeComponent creates two item templates, a
 * header with a trigger-driven mark panel, a pull-to-refresh list, an empty splash, a restore
 * flyout and a loading indicator, binds them to the binding context, then names them and sets
 * Content.
 */
using System;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Behaviors;
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
	public partial class NotificationsView : DisposableView
	{
		#region -----Controls-----

		private NotificationsView View;
		private Grid RootGrid;
		private StackLayout MarkUpStackLayout;
		private StackLayout CommitRemovingStackLayout;
		private StackLayout UnmarkAllStackLayout;
		private ListView NotificationsListView;
		private ModernEmptySplashView ModernEmptySplashView;
		private FlyoutView RestoreAllFlyoutView;
		private StackLayout RestoreAllStackLayout;

		#endregion

		#region -----Bindable Properties-----

		#endregion

		#region -----IDisposable-----

		#endregion

		#region -----LifeCycle-----

		#endregion

		#region -----Overrides-----

		#endregion

		#region -----Private Methods-----

		private void InitializeComponent()
		{
			View = this;

			var notificationTemplateLoader = new NotificationTemplateLoader { root = this };
			var notificationTemplate = new DataTemplate(notificationTemplateLoader.LoadDataTemplate);
			notificationTemplateLoader.parentValues = new object[] { notificationTemplate, this };
			Resources.Add("NotificationTemplate", notificationTemplate);

			var notificationContentTemplateLoader = new NotificationContentTemplateLoader { root = this };
			var notificationContentTemplate = new DataTemplate(notificationContentTemplateLoader.LoadDataTemplate);
			notificationContentTemplateLoader.parentValues = new object[] { notificationContentTemplate, this };
			Resources.Add("NotificationContentTemplate", notificationContentTemplate);

			RootGrid = new Grid { RowSpacing = 0 };
			RootGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

			var mainStackLayout = new StackLayout
			{
				Spacing = 20,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var headerStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(20, 20, 20, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var titleLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
			titleLabel.SetDynamicResource(Label.TextColorProperty, "LightBackgroundTitleColor");
			titleLabel.SetBinding(Label.TextProperty, "Title", BindingMode.OneTime);
			headerStackLayout.Children.Add(titleLabel);

			MarkUpStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				IsVisible = false,
				Opacity = 0,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			var markStateTrigger = new DataTrigger(typeof(StackLayout))
			{
				Binding = new Binding("IsMarkStatePanelVisible", BindingMode.OneWay),
				Value = "True"
			};
			markStateTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
			markStateTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 0 });
			markStateTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1, TargetOpacity = 0, Duration = 0 });
			markStateTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 0 });
			MarkUpStackLayout.Triggers.Add(markStateTrigger);

			CommitRemovingStackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(10, 5)
			};
			var commitRemovingTap = new TapGestureRecognizer();
			commitRemovingTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommitRemovingCommand", BindingMode.OneTime);
			CommitRemovingStackLayout.GestureRecognizers.Add(commitRemovingTap);
			var commitRemovingImage = new Image
			{
				WidthRequest = 18,
				HeightRequest = 18,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				InputTransparent = true,
				Source = GetPlatformImage("Images/red_trash.png", "red_trash.png")
			};
			CommitRemovingStackLayout.Children.Add(commitRemovingImage);
			MarkUpStackLayout.Children.Add(CommitRemovingStackLayout);

			UnmarkAllStackLayout = new StackLayout();
			var unmarkAllTap = new TapGestureRecognizer();
			unmarkAllTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("UnmarkAllNotificationsCommand", BindingMode.OneWay, source: this));
			UnmarkAllStackLayout.GestureRecognizers.Add(unmarkAllTap);
			var unmarkAllLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				TextDecorations = TextDecorations.Underline
			};
			unmarkAllLabel.SetBinding(VisualElement.MinimumWidthRequestProperty, new Binding("Width", source: RelativeBindingSource.Self));
			unmarkAllLabel.SetBinding(Label.TextProperty, "UnmarkAllButtonCaption", BindingMode.OneTime);
			unmarkAllLabel.SetDynamicResource(VisualElement.StyleProperty, "14WarnColorRegularLabelStyle");
			UnmarkAllStackLayout.Children.Add(unmarkAllLabel);
			MarkUpStackLayout.Children.Add(UnmarkAllStackLayout);

			headerStackLayout.Children.Add(MarkUpStackLayout);
			mainStackLayout.Children.Add(headerStackLayout);

			var contentGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };

			NotificationsListView = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				HasUnevenRows = true,
				VerticalOptions = LayoutOptions.FillAndExpand,
				SeparatorVisibility = SeparatorVisibility.None,
				IsPullToRefreshEnabled = true
			};
			NotificationsListView.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.RowAnimationsEnabledProperty, false);
			NotificationsListView.SetBinding(ListView.ItemsSourceProperty, "Notifications", BindingMode.OneTime);
			NotificationsListView.ItemTemplate = notificationTemplate;
			NotificationsListView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing", BindingMode.OneWay);
			NotificationsListView.SetBinding(ListView.RefreshCommandProperty, "PullToRefreshCommand", BindingMode.OneTime);
			var contentHeightBehavior = new ListViewContentHeightBehavior();
			contentHeightBehavior.SetBinding(ListViewContentHeightBehavior.UpdateDataCommandProperty,
				new Binding("BindingContext.GetNextGroupCommand", BindingMode.OneWay, source: NotificationsListView));
			contentHeightBehavior.SetBinding(ListViewContentHeightBehavior.ItemsCountProperty,
				new Binding("BindingContext.ItemsCount", BindingMode.OneWay, source: NotificationsListView));
			NotificationsListView.Behaviors.Add(contentHeightBehavior);
			contentGrid.Children.Add(NotificationsListView);

			ModernEmptySplashView = new ModernEmptySplashView
			{
				Opacity = 0,
				IsVisible = false
			};
			ModernEmptySplashView.SetBinding(ModernEmptySplashView.CustomerProviderProperty, "CustomerProvider", BindingMode.OneTime);
			var splashTrigger = new DataTrigger(typeof(ModernEmptySplashView))
			{
				Binding = new Binding("IsSplashVisible", BindingMode.OneWay),
				Value = "True"
			};
			splashTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
			splashTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 150 });
			splashTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1, TargetOpacity = 0, Duration = 150 });
			splashTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 150 });
			ModernEmptySplashView.Triggers.Add(splashTrigger);
			contentGrid.Children.Add(ModernEmptySplashView);

			RestoreAllFlyoutView = new FlyoutView();
			RestoreAllFlyoutView.SetBinding(FlyoutView.ShouldBeVisibleProperty, "IsSuccessfullyRemovedStatePanelVisible", BindingMode.OneWay);
			RestoreAllFlyoutView.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
			RestoreAllFlyoutView.Margin = new Thickness(20);

			var restoreAllPancakeView = new Xamarin.Forms.PancakeView.PancakeView
			{
				CornerRadius = new CornerRadius(15),
				Padding = new Thickness(10, 5)
			};
			restoreAllPancakeView.SetDynamicResource(VisualElement.BackgroundColorProperty, "PickerBackgroundColor");

			var restoreAllContentStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var removedImage = new Image
			{
				WidthRequest = 20,
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				InputTransparent = true,
				Source = GetPlatformImage("Images/trash.png", "trash.png")
			};
			restoreAllContentStackLayout.Children.Add(removedImage);

			var removedMessageLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			removedMessageLabel.SetBinding(Label.TextProperty, "SuccessfullyRemovedMessage", BindingMode.OneWay);
			removedMessageLabel.SetDynamicResource(VisualElement.StyleProperty, "14ButtonTextColorBoldLabelStyle");
			restoreAllContentStackLayout.Children.Add(removedMessageLabel);

			RestoreAllStackLayout = new StackLayout { Padding = new Thickness(5, 0) };
			var restoreRemovedTap = new TapGestureRecognizer();
			restoreRemovedTap.SetBinding(TapGestureRecognizer.CommandProperty, "RestoreRemovedCommand", BindingMode.OneTime);
			RestoreAllStackLayout.GestureRecognizers.Add(restoreRemovedTap);
			var restoreRemovedLabel = new Label
			{
				HorizontalOptions = LayoutOptions.End,
				TextDecorations = TextDecorations.Underline
			};
			restoreRemovedLabel.SetBinding(Label.TextProperty, "RestoreRemovedButtonCaption", BindingMode.OneTime);
			restoreRemovedLabel.SetDynamicResource(VisualElement.StyleProperty, "14ReferenceCOlorBoldLabelStyle");
			RestoreAllStackLayout.Children.Add(restoreRemovedLabel);
			restoreAllContentStackLayout.Children.Add(RestoreAllStackLayout);

			restoreAllPancakeView.Content = restoreAllContentStackLayout;
			RestoreAllFlyoutView.Content = restoreAllPancakeView;
			contentGrid.Children.Add(RestoreAllFlyoutView);

			var loadingIndicator = new ActivityIndicator
			{
				HeightRequest = 50,
				WidthRequest = 50,
				Margin = new Thickness(0, 0, 0, 10),
				IsRunning = true,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.End
			};
			loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading", BindingMode.OneWay);
			loadingIndicator.SetBinding(ActivityIndicator.ColorProperty, "CustomerProvider.ActivityIndicatorColor", BindingMode.OneTime);
			contentGrid.Children.Add(loadingIndicator);

			mainStackLayout.Children.Add(contentGrid);
			RootGrid.Children.Add(mainStackLayout);

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			RegisterName(nameScope, "View", this);
			RegisterName(nameScope, "RootGrid", RootGrid);
			RegisterName(nameScope, "MarkUpStackLayout", MarkUpStackLayout);
			RegisterName(nameScope, "CommitRemovingStackLayout", CommitRemovingStackLayout);
			RegisterName(nameScope, "UnmarkAllStackLayout", UnmarkAllStackLayout);
			RegisterName(nameScope, "NotificationsListView", NotificationsListView);
			RegisterName(nameScope, "ModernEmptySplashView", ModernEmptySplashView);
			RegisterName(nameScope, "RestoreAllFlyoutView", RestoreAllFlyoutView);
			RegisterName(nameScope, "RestoreAllStackLayout", RestoreAllStackLayout);

			Content = RootGrid;
		}

		private static void RegisterName(INameScope nameScope, string name, Element element)
		{
			nameScope.RegisterName(name, element);
			// An existing StyleId is kept; the registered name only fills an unset one.
			if (element.StyleId == null)
			{
				element.StyleId = name;
			}
		}

		private static FileImageSource GetPlatformImage(string iOSFile, string androidFile)
		{
			// Strings convert implicitly to FileImageSource; on platforms other than iOS and
			// Android the image gets no source.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					return iOSFile;
				case Device.Android:
					return androidFile;
				default:
					return null;
			}
		}

		#endregion
	}
}
