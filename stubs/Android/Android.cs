// Stand-in for Mono.Android, AndroidX, Java.*, Firebase.*, AndroidHUD and Plugin.CurrentActivity: the members of
// the phone's system that the app calls, doing their work on the phone (see Phone.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Content;
using Android.OS;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }
}

namespace Android.Content.Res
{
    public class Resources { }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000 }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20 }

    public class Context
    {
        public const string DownloadService = "download";
        public Context ApplicationContext => Android.App.Application.Context;
        public string PackageName => Phone.PackageName;
        public Res.Resources Resources { get; } = new Res.Resources();
        public void StartActivity(Intent intent) => Phone.StartActivity(intent);
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.Receivers.Add((receiver, filter));
            return null;
        }
        public void UnregisterReceiver(BroadcastReceiver receiver) => Phone.Receivers.RemoveAll(r => r.Receiver == receiver);
        /// <summary>
        /// In this stub only "download" gives a service and any other name gives null, whereas
        /// Android also returns its other system services by name.
        /// </summary>
        public object GetSystemService(string name) => name == DownloadService ? new Android.App.DownloadManager() : null;
    }

    public class Intent
    {
        public Intent(string action) => Action = action;
        /// <summary>
        /// The context is ignored and only the type is kept, whereas Android also takes the
        /// component's package from the context.
        /// </summary>
        public Intent(Context context, Type type) => Component = type;
        public string Action { get; set; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; } = new Bundle();
        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }
        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
        public override string ToString() => Action ?? Component.Name;
    }

    public class IntentFilter
    {
        public IntentFilter(string action) => Action = action;
        public string Action { get; }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.OS
{
    public class Bundle : Dictionary<string, object> { }

    public class PersistableBundle : Bundle { }

    public enum BuildVersionCodes { Lollipop = 21, O = 26, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This stub always reports API 30, whereas Android reports the running device's level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string message)
        {
            Console.WriteLine($"D/{tag}: {message}");
            return 0;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        public string Text { get; private set; }
        public static Uri Parse(string uriString) => new Uri { Text = uriString };
        public override string ToString() => Text;
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }

    public class Ringtone
    {
        /// <summary>
        /// This only prints a line and plays no sound, unlike Android.
        /// </summary>
        public void Play() => Console.WriteLine("sound");
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type);
        public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => new Ringtone();
    }
}

namespace Android.Graphics
{
    public class Bitmap { }

    public static class BitmapFactory
    {
        /// <summary>
        /// The resource id is ignored and an empty bitmap comes back, whereas Android decodes the
        /// resource.
        /// </summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id) => new Bitmap();
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool SupportsRtl { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool LargeHeap { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public Application(IntPtr handle, Runtime.JniHandleOwnership transfer) { }
        public static Context Context => Phone.Application;
        public virtual void OnCreate() { }
        public virtual void OnTrimMemory([Runtime.GeneratedEnum] TrimMemory level) { }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnMultiWindowModeChanged(bool isInMultiWindowMode) { }
        public void Finish() => Phone.Finish(this);

        internal void Create() { OnCreate(null); OnStart(); }
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void NewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Service : Context { }

    public class Dialog
    {
        public bool IsShowing { get; internal set; }
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }
        /// <summary>
        /// The request code and flags are ignored and the intent is simply wrapped, whereas on
        /// Android they decide whether an existing pending intent is reused or updated.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { Intent = intent };
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x8000000, Immutable = 0x4000000 }

    public class Notification
    {
        public string Title, Text;
        public PendingIntent ContentIntent;
        public bool AutoCancel;
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }

    public class NotificationChannel : IDisposable
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) => Id = id;
        public string Id { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public void Dispose() { }
    }

    public class NotificationManager : IDisposable
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();
        public NotificationChannel GetNotificationChannel(string id) => Phone.Channels.FirstOrDefault(c => c.Id == id);
        /// <summary>
        /// An id already present is added a second time here and lookups find the first entry,
        /// whereas Android keeps one channel per id.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => Phone.Channels.Add(channel);
        public void Dispose() { }
    }

    public enum DownloadVisibility { Visible = 0, VisibleNotifyCompleted = 1, Hidden = 2 }

    // Downloads over the phone's network into DEVICE_DATA/Download, then broadcasts ActionDownloadComplete.
    public class DownloadManager
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";

        public class Request
        {
            public Request(Android.Net.Uri uri) => Uri = uri;
            internal Android.Net.Uri Uri;
            internal string FileName;
            public Request SetTitle(string title) => this;
            public Request SetDescription(string description) => this;
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                // The file goes under the phone's data folder rather than Android's external
                // public directory.
                FileName = Path.Combine(Phone.Data, dirType, subPath);
                return this;
            }
        }

        public long Enqueue(Request request)
        {
            Download(request);
            // Every request gets id 1 here, whereas Android gives each enqueued download its own
            // id.
            return 1;
        }

        static async void Download(Request request)
        {
            try
            {
                var bytes = await (await Phone.Send(new HttpRequestMessage(HttpMethod.Get, request.Uri.ToString()))).Content.ReadAsByteArrayAsync();
                Directory.CreateDirectory(Path.GetDirectoryName(request.FileName));
                File.WriteAllBytes(request.FileName, bytes);
                Console.WriteLine("download saved: " + request.FileName);
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine("download failed: " + e.Message);
            }
            // This broadcast carries no download-id extra, whereas Android's names the finished
            // download.
            Phone.Broadcast(new Intent(ActionDownloadComplete));
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public class NotificationCompat
    {
        public class Style { }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
        }

        public class Builder
        {
            readonly Notification notification = new Notification();
            public Builder(Context context) { }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetStyle(Style style) => this;
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) => this;
            /// <summary>
            /// Every Build call returns the same object this builder fills, whereas Android creates
            /// a new notification each time; the icon, style, sound and channel are dropped.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification)
        {
            Android.Phone.Notifications.RemoveAll(n => n.Id == id);
            Android.Phone.Notifications.Add((id, notification));
        }
    }
}

namespace Java.Util
{
    public class Date
    {
        /// <summary>
        /// The clock is read on every access, whereas java.util.Date keeps the time at which it was
        /// created.
        /// </summary>
        public long Time => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Net
{
    public class Proxy { }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId { }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) => Data = data;
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageSent(string msgId) { }
        public virtual void OnDeletedMessages() { }
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

namespace AndroidHUD
{
    public enum MaskType { None = 1, Clear, Black }

    // The phone's loader: `screen` shows its status while it shows.
    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();
        public Android.App.Dialog CurrentDialog { get; private set; }
        public string Status { get; private set; }

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black)
        {
            Status = status;
            CurrentDialog = new Android.App.Dialog { IsShowing = true };
        }

        public void Dismiss(Context context = null) => CurrentDialog.IsShowing = false;
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
        public Android.App.Activity Activity => Android.Phone.Activities.LastOrDefault();
        public void Init(Android.App.Application application) { }
    }
}
