/*
 * Registers the bindable properties of the notifications view, so bindings and styles can set two
 * colors, a visibility flag, a work-area height and three commands on it. Each field registers one
 * property owned by NotificationsView, and only the visibility flag has a change callback.
 */
using Loyalty.Mobile.Services;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class NotificationsView : DisposableView
    {
        /// <summary>
        /// The untyped default literal is passed as the object default-value argument, so it is
        /// null rather than default(Color) as in the next property.
        /// </summary>
        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty = BindableProperty.Create(nameof(DynamicTonnedBackgroundColor), typeof(Color), typeof(NotificationsView), default);

        public static readonly BindableProperty NotificationMarkupColorProperty = BindableProperty.Create(nameof(NotificationMarkupColor), typeof(Color), typeof(NotificationsView), default(Color));

        /// <summary>
        /// Xamarin.Forms invokes IsNotificationContentVisiblePropertyChanged only when the stored
        /// value actually changes, so setting the same bool again does not call it.
        /// </summary>
        public static readonly BindableProperty IsNotificationContentVisibleProperty = BindableProperty.Create(nameof(IsNotificationContentVisible), typeof(bool), typeof(NotificationsView), default(bool), propertyChanged: IsNotificationContentVisiblePropertyChanged);

        public static readonly BindableProperty WorkAreaHeightProperty = BindableProperty.Create(nameof(WorkAreaHeight), typeof(double), typeof(NotificationsView), default(double));

        /// <summary>
        /// This command and the two below stay null until a value is assigned, for example through
        /// a binding.
        /// </summary>
        public static readonly BindableProperty UnmarkAllNotificationsCommandProperty = BindableProperty.Create(nameof(UnmarkAllNotificationsCommand), typeof(ICommand), typeof(NotificationsView), default(ICommand));

        public static readonly BindableProperty MarkNotificationCommandProperty = BindableProperty.Create(nameof(MarkNotificationCommand), typeof(ICommand), typeof(NotificationsView), default(ICommand));

        public static readonly BindableProperty SetReadStatusCommandProperty = BindableProperty.Create(nameof(SetReadStatusCommand), typeof(ICommand), typeof(NotificationsView), default(ICommand));
    }
}
