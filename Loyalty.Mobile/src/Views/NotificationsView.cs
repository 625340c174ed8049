using Autofac;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Views.ListTemplates;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsView : DisposableView
    {
        //DO not remove, used by the Xaml Resource Loader
        public static void Preload() { }

        public NotificationsView()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<Services.FCM.LoyaltyPushNotificationReceived>(this, "FCMMessageReceived",
                async m =>
                {
                    if (BindingContext is NotificationsViewModel viewModel)
                    {
                        await viewModel.UpdateNotificationList(m.WasFirstTouch);
                    }
                });

            MessagingCenter.Subscribe<object>(this, AppSettings.RefreshNotificationListKey, async m =>
            {
                await RefreshCommand.NotificationService.ProcessNotifications(false);

                if (BindingContext is NotificationsViewModel viewModel)
                {
                    await viewModel.UpdateNotificationList(false);
                }
            });

            MessagingCenter.Subscribe<Models.Notification>(this, AppSettings.NotificationCategoryUpdatedKey, (notification) =>
            {
                if (BindingContext is NotificationsViewModel viewModel)
                {
                    //refresh individual badge
                    var item = viewModel.CategoryNotifications.FirstOrDefault(m => m.CategoryId == notification.CategoryId);
                    if (item != null)
                    {
                        item.UnReadNotificationCount = item.UnReadNotificationCount - 1;
                    }
                }

                if (notification.NotificationId > 0)
                {
                    NotificationCarouselView.Position = NotificationCarouselView.Position + 1;
                }
            });

            var carouselScroller = new CarouselViewScroll();

            CarouselViewBehaviors.Add(carouselScroller);

            bool interactedCarouselScroll = false;

            Appeared += async (v, e) =>
            {
                if (BindingContext is NotificationsViewModel viewModel)
                {
                    await viewModel.GetNotifications();

                    MessagingCenter.Send(new object(), AppSettings.RefreshUnReadNotificationCountKey);
                }

                //add the carousel scroller behavior
                if (!interactedCarouselScroll && !CarouselViewBehaviors.Contains(carouselScroller))
                {
                    CarouselViewBehaviors.Add(carouselScroller);
                }

                NotificationCarouselView.Scrolled += (argsender, carouselViewScrolledEventArgs) =>
                {
                    if (carouselViewScrolledEventArgs.AbsoluteDelta != 0)
                    {
                        interactedCarouselScroll = true;

                        //remove the autoplay behavior
                        if (CarouselViewBehaviors.Contains(carouselScroller))
                        {
                            CarouselViewBehaviors.Remove(carouselScroller);
                        }
                    }
                };
            };

            Disappearing += (sender, e) =>
            {
                //remove the autoplay behavior
                if (CarouselViewBehaviors.Contains(carouselScroller))
                {
                    CarouselViewBehaviors.Remove(carouselScroller);
                }
            };
        }
    }
}
