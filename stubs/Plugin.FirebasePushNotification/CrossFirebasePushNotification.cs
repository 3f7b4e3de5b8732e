// Stand-in for Plugin.FirebasePushNotification (not served here): the plugin's surface the app calls. Its Android
// part, FirebasePushNotificationManager, is built for the phone only.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    /// <summary>
    /// Declares only the event arguments, interface and static holder that the app uses.
    /// </summary>
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) : base(data) { }
    }

    /// <summary>
    /// Empty here, where the plugin's error arguments carry an error type and a message.
    /// </summary>
    public class FirebasePushNotificationErrorEventArgs : EventArgs
    {
    }

    public interface IFirebasePushNotification
    {
        string Token { get; }
        void RegisterForPushNotifications();
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;
        event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;
    }

    public static class CrossFirebasePushNotification
    {
        // Set by FirebasePushNotificationManager.Initialize, once each time the app's process starts.
        public static IFirebasePushNotification Current { get; internal set; }
    }
}
