// Stand-in for the Android part of Plugin.FirebasePushNotification: the phone's Firebase. Registering gives the
// app its token (random, kept in DEVICE_DATA, printed when made) through the app's Firebase services' OnNewToken
// and OnTokenRefresh; an opened notification's extras are raised as OnNotificationOpened.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Plugin.FirebasePushNotification
{
    /// <summary>
    /// Keeps a random token in a file instead of asking Firebase.
    /// </summary>
    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        public static string DefaultNotificationChannelId { get; set; }
        public static string DefaultNotificationChannelName { get; set; }
        public static int IconResource { get; set; }
        public static ActivityFlags NotificationActivityFlags { get; set; }

        static string TokenFile => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "firebase-token");

        /// <summary>
        /// resetToken and createDefaultNotificationChannel are ignored here, so the stored token is
        /// kept and no channel is created.
        /// </summary>
        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            CrossFirebasePushNotification.Current = new FirebasePushNotificationManager();
            if (autoRegistration)
            {
                CrossFirebasePushNotification.Current.RegisterForPushNotifications();
            }
        }

        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            if (intent?.Extras.Count > 0)
            {
                var manager = (FirebasePushNotificationManager)CrossFirebasePushNotification.Current;
                manager.OnNotificationOpened?.Invoke(manager, new FirebasePushNotificationResponseEventArgs(intent.Extras.ToDictionary(p => p.Key, p => p.Value)));
            }
        }

        public string Token => File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;

        public void RegisterForPushNotifications()
        {
            var token = Token;
            if (token == null)
            {
                token = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Path.GetDirectoryName(TokenFile));
                File.WriteAllText(TokenFile, token);
                Console.WriteLine("firebase token: " + token);
            }
            // OnNewToken is called at each registration here, though Firebase calls it only when
            // the token is new.
            foreach (var service in Android.Phone.Services("com.google.firebase."))
            {
                ((Firebase.Messaging.FirebaseMessagingService)service).OnNewToken(token);
            }
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;
        public event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;
    }
}
