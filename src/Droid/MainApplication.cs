/*
 * Application class that sets up process-wide services before any activity runs. OnCreate
 * initializes the current-activity tracker, stores the application context in a static field for
 * code without an activity, and then configures Firebase push notifications. Any exception during
 * Firebase setup is written to debug output and otherwise ignored, so startup continues without
 * push support.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Content;
using Plugin.FirebasePushNotification;

namespace Renrator.Droid
{
    /// <summary>
    /// LargeHeap asks Android for a larger memory limit for this process.
    /// </summary>
    [Application(AllowBackup = true, SupportsRtl = true, HardwareAccelerated = true, LargeHeap = true)]
    public class MainApplication : Application
    {
        public static Context AppContext;

        /// <summary>
        /// Xamarin.Android uses this constructor form when the runtime creates the managed object
        /// for the Java application instance.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        public override void OnCreate()
        {
            base.OnCreate();

            // This must run before any code reads CrossCurrentActivity.Current.Activity, such as
            // LoaderImpl.Show.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this);
            AppContext = ApplicationContext;

            InitializeFirebase();
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);
        }

        /// <summary>
        /// The catch covers every step, so no exception escapes this async void method and reaches
        /// the process.
        /// </summary>
        async void InitializeFirebase()
        {
            try
            {
                // Notification channels exist only from Android 8.0, so the default channel id and
                // name are assigned only there, before Initialize runs.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
                {
                    FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";
                    FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
                }

                FirebasePushNotificationManager.Initialize(this, false, true, true);

                // The small icon and ClearTop flag are set after Initialize and apply to
                // notifications the plugin shows from then on.
                FirebasePushNotificationManager.IconResource = Resource.Drawable.ic_notification;
                FirebasePushNotificationManager.NotificationActivityFlags = Android.Content.ActivityFlags.ClearTop;

                CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
                {
                };

                CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
            }
            catch (Exception exc)
            {
                System.Diagnostics.Debug.WriteLine(exc.Message);
            }
        }

        void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
        }

        void Current_OnNotificationError(object source, FirebasePushNotificationErrorEventArgs e)
        {
        }
    }
}
