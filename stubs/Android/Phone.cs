// Stand-in for the phone itself (Android cannot run here): its main thread, the app's activities, services and
// receivers, its network (loopback only, nothing while `net off`), posted notifications and folders.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android
{
    /// <summary>
    /// Imitates Android's process and main thread. Boot resets static state left by an earlier run,
    /// starts one background thread that drains a queue, and runs the Application and the launcher
    /// activity on that thread. Post, Run, StartActivity and Broadcast all go through the same
    /// queue, so work reaches activities in the order it was posted. An exception in a posted
    /// action is printed and the loop goes on, where Android would end the process.
    /// </summary>
    public static class Phone
    {
        public const string PackageName = "com.renrator.academica";
        public static Android.App.Application Application { get; private set; }
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<(int Id, Notification Notification)> Notifications = new List<(int, Notification)>();
        internal static readonly List<NotificationChannel> Channels = new List<NotificationChannel>();
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static Assembly app;
        static Loop loop;
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false });

        public static string Data => Xamarin.Essentials.FileSystem.AppDataDirectory;

        // The main thread: one loop whose SynchronizationContext runs what is posted to it, in order.
        class Loop : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
            public Thread Thread;

            public override void Post(SendOrPostCallback d, object state)
            {
                try { Queue.Add(() => d(state)); }
                catch (InvalidOperationException) { }   // the phone was turned off
            }

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        }

        public static bool IsMainThread => Thread.CurrentThread == loop?.Thread;
        public static void Post(Action action) => loop.Post(_ => action(), null);

        // Runs the action on the main thread and waits for it.
        public static void Run(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource<bool>();
            Post(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            done.Task.GetAwaiter().GetResult();
        }

        // Does what Android does to start the app: its Application, then its launcher activity.
        public static void Boot(Assembly appAssembly)
        {
            app = appAssembly;
            loop = new Loop();
            loop.Thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(loop);
                foreach (var action in loop.Queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Console.WriteLine("E/AndroidRuntime: " + e); }
                }
            }) { IsBackground = true, Name = "main" };
            loop.Thread.Start();
            Xamarin.Essentials.MainThread.Context = loop;
            Run(() =>
            {
                // A new process: nothing of the last one's app stays subscribed or shown.
                const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
                typeof(Xamarin.Forms.MessagingCenter).GetMethod("ClearSubscribers", hidden).Invoke(null, null);
                typeof(Xamarin.Essentials.Connectivity).GetField("ConnectivityChanged", hidden).SetValue(null, null);
                typeof(Xamarin.Essentials.Connectivity).GetField("access", hidden).SetValue(null, Xamarin.Essentials.NetworkAccess.Internet);
                Activities.Clear();
                Notifications.Clear();
                Channels.Clear();
                Receivers.Clear();
                services.Clear();
                Webkit.CookieManager.Instance = new Webkit.CookieManager();
                Xamarin.Forms.Platform.Android.Screen.Alerts.Clear();
                Xamarin.Forms.Platform.Android.Screen.Application = null;
                while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                Application = (Android.App.Application)Activator.CreateInstance(Types<ApplicationAttribute>().Single(), IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer);
                Application.OnCreate();
                Launch(new Intent(Application, Types<ActivityAttribute>().Single(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher)));
            });
        }

        public static void Shutdown() => loop?.Queue.CompleteAdding();

        static IEnumerable<Type> Types<T>() where T : Attribute => app.GetTypes().Where(t => t.GetCustomAttribute<T>() != null);

        // The app's services whose intent filter names an action starting with the given text; each is made once.
        public static IEnumerable<Service> Services(string action) =>
            Types<ServiceAttribute>().Where(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Any(a => a.StartsWith(action))))
                .Select(t => services.TryGetValue(t, out var s) ? s : services[t] = (Service)Activator.CreateInstance(t)).ToList();

        public static void StartActivity(Intent intent) => Post(() => Launch(intent));

        static void Launch(Intent intent)
        {
            // An intent naming no component is only printed here, where Android would resolve it
            // to another app.
            if (intent.Component == null)
            {
                Console.WriteLine("opened outside: " + intent);
                if (intent.Action == "android.intent.action.VIEW_DOWNLOADS")
                {
                    var folder = Path.Combine(Data, Android.OS.Environment.DirectoryDownloads);
                    foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
                        Console.WriteLine("  " + file);
                }
                return;
            }
            var top = Activities.LastOrDefault();
            var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>();
            if (top != null && top.GetType() == intent.Component && attribute.LaunchMode == Content.PM.LaunchMode.SingleTop)
            {
                top.NewIntent(intent);
                top.Resume();
                return;
            }
            top?.Pause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Activities.Add(activity);
            Console.WriteLine("activity: " + intent.Component.Name);
            activity.Create();
            activity.Resume();
            if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>().NoHistory)
                Finish(top);
        }

        /// <summary>
        /// Only Stop is called here, where Android would also destroy this activity and resume the
        /// one below.
        /// </summary>
        internal static void Finish(Activity activity)
        {
            Activities.Remove(activity);
            activity.Stop();
            if (Activities.Count == 0)
                Console.WriteLine("app closed");
        }

        public static void Home() => Activities.LastOrDefault()?.Pause();
        public static void Open() => Activities.LastOrDefault()?.Resume();

        public static void Broadcast(Intent intent) => Post(() =>
        {
            foreach (var (receiver, filter) in Receivers.ToList())
                if (filter.Action == intent.Action)
                    receiver.OnReceive(Application, intent);
        });

        // The phone's network: loopback only, and nothing while it is off.
        public static Task<HttpResponseMessage> Send(HttpRequestMessage request)
        {
            var host = request.RequestUri.Host;
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                throw new HttpRequestException("no network");
            if (host != "localhost" && !(IPAddress.TryParse(host, out var ip) && IPAddress.IsLoopback(ip)))
                throw new HttpRequestException(host + " is unreachable");
            return http.SendAsync(request);
        }
    }
}
