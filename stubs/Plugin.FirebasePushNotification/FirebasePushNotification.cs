// Stand-in for the Plugin.FirebasePushNotification package (not served here): the token and the
// events the app uses. There is no Firebase here: the token stays empty until the host sets one.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        /// <summary>The push's data (title, body, objectId, ...).</summary>
        public IDictionary<string, object> Data { get; }
    }

    public interface IFirebasePushNotification
    {
        /// <summary>This device's push token; null until one is issued.</summary>
        string Token { get; }

        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new PushNotificationReceiver();
    }

    /// <summary>
    /// The device side of push messaging. The host (the Android stand-in) plays Firebase through
    /// IssueToken and Receive.
    /// </summary>
    public class PushNotificationReceiver : IFirebasePushNotification
    {
        public string Token { get; private set; }

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        /// <summary>Sets the token and raises OnTokenRefresh.</summary>
        public void IssueToken(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        /// <summary>Raises OnNotificationReceived for a push that arrived with data.</summary>
        public void Receive(IDictionary<string, object> data) =>
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }
}
