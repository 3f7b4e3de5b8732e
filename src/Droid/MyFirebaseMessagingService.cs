/*
 * Turns incoming Firebase data messages into alerts for the user. Each received message goes to
 * SendNotification, which reads the "title", "body" and "link" entries; a message without a body
 * shows nothing. When the Forms App reports it is in the foreground, a sound plays and the app
 * shows its own in-app notification including the link. Otherwise ForegroundNotification builds a
 * system notification that opens MainActivity with the title and body as extras, and it is posted
 * under an id taken from the current time. New registration tokens are passed to App.SaveToken.
 */
using System;
using System.Linq;
using Android.App;
using Firebase.Messaging;
using Android.Util;
using Android.Content;
using Android.Media;
using Android.Graphics;
using AndroidX.Core.App;
using Android.OS;
using Xamarin.Forms;
using Java.Net;
using MvvmHelpers;

namespace Renrator.Droid
{
    [Service(Exported = false, Enabled = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Firebase - Getting notification when app is in the Foreground
        const string TAG = "MyFirebaseMsgService";

        public override void OnMessageSent(string msgId)
        {
            base.OnMessageSent(msgId);
        }

        public override void OnDeletedMessages()
        {
            base.OnDeletedMessages();
        }

        public async override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // The token is saved only when the Forms Application exists and is of type App;
            // otherwise it is not stored here.
            if (Xamarin.Forms.Application.Current is App app)
            {
                await app.SaveToken(token);
            }
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            SendNotification(message);
        }

        // Builds, but does not post, a notification whose tap opens MainActivity; it also plays
        // the default sound directly.
        Notification ForegroundNotification(int notificationId, string title, string message)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra("title", title);
            intent.PutExtra("body", message);

            // The notification id doubles as the request code, so each notification keeps its own
            // title and body extras. Android 12 and later require a mutability flag.
            PendingIntent pendingIntent = PendingIntent.GetActivity(ApplicationContext, notificationId, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            // The manager is disposed when the block ends; it is only needed to look up or create
            // the channel, and the built notification is returned after that.
            using (NotificationManager manager = NotificationManager.FromContext(ApplicationContext))
            {
                int resource = Resource.Drawable.ic_notification;
                int logoResource = Resource.Drawable.renrator_splash;

                NotificationCompat.Builder notification = new NotificationCompat.Builder(ApplicationContext)
                    .SetSmallIcon(resource) // Android Default Notification Icon
                    .SetLargeIcon(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, logoResource))
                    .SetContentTitle(title)
                    .SetContentText(message)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(message))
                    .SetAutoCancel(true) // Dismiss from the notif. area when clicked
                    .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                    .SetContentIntent(pendingIntent);

                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    notification.SetSmallIcon(Resource.Drawable.ic_notification); // Android 5.0+ Notification Icon
                }

                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
                {
                    // The package name serves as both the channel id and the name users see; the
                    // channel is created once and reused on later calls because the lookup then
                    // returns it.
                    string channelId = ApplicationContext.PackageName;
                    NotificationChannel channel = manager.GetNotificationChannel(channelId);

                    if (channel == null)
                    {
                        channel = new NotificationChannel(channelId, channelId, NotificationImportance.Default)
                        {
                            LockscreenVisibility = NotificationVisibility.Public
                        };

                        manager.CreateNotificationChannel(channel);
                    }

                    // Disposing releases only the managed wrapper; the channel stays registered
                    // with the system.
                    channel.Dispose();
                    notification = notification.SetChannelId(channelId);
                }

                PlayNotificationSound();

                return notification.Build();
            }
        }

        void SendNotification(Firebase.Messaging.RemoteMessage message)
        {
            try
            {
                string title = "";
                string notificationMessage = "";
                string link = "";

                // Only the data map is read, so the title, body and link must come as data
                // entries.
                if (message?.Data != null)
                {
                    if (message.Data.Any(p => p.Key == "title"))
                    {
                        title = message.Data.FirstOrDefault(p => p.Key == "title").Value;
                    }

                    if (message.Data.Any(p => p.Key == "body"))
                    {
                        notificationMessage = message.Data.FirstOrDefault(p => p.Key == "body").Value;
                    }

                    if (message.Data.Any(p => p.Key == "link"))
                    {
                        link = message.Data.FirstOrDefault(p => p.Key == "link").Value;
                    }

                    // An empty or missing body skips the message entirely, while an empty title is
                    // still shown.
                    if (!(string.IsNullOrEmpty(notificationMessage)))
                    {
                        // An error drops the message; it is logged below.
                        if (Xamarin.Forms.Application.Current is App app && app.IsForeground == true)
                        {
                            PlayNotificationSound();
                            app.ShowForegroundPushNotification(title, notificationMessage, link);
                        }
                        else
                        {
                            // The same id is used for the pending intent request code and for
                            // Notify, so a later message with the same id replaces this one.
                            int notificationId = GenerateNotificationId();

                            var notification = ForegroundNotification(notificationId, title, notificationMessage);
                            NotificationManagerCompat.From(this).Notify(notificationId, notification);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, ex.Message);
            }
        }

        // Date.Time is milliseconds since the epoch, and in the default unchecked context the cast
        // keeps only the low 32 bits. For example, 1,700,000,000,000 ms becomes -807,049,216. Two
        // messages in the same millisecond therefore get the same id.
        public static int GenerateNotificationId()
        {
            return (int)new Java.Util.Date().Time;
        }

        // Any failure, including a null ringtone, is swallowed, so a sound problem never stops the
        // notification from being shown.
        void PlayNotificationSound()
        {
            try
            {
                var uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                var ringtone = RingtoneManager.GetRingtone(ApplicationContext, uri);
                ringtone.Play();
            }
            catch (Exception)
            {

            }
        }
    }
}
