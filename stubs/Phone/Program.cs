// The phone (stand-in: Android cannot run here). Starts the app as Android does, then takes the commands typed on
// its standard input; what leaves the app is printed as it happens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    /// <summary>
    /// Reads commands until input ends or a line reads quit, runs each on the main thread through
    /// Phone.Run, and prints its output or its error. A wait sleeps on the input thread for the
    /// given seconds, read with the invariant culture, so posted work goes on meanwhile.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    var output = Execute(line);
                    if (output != "")
                        Console.WriteLine(output);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            Android.Phone.Shutdown();
        }

        // PORTAL_URL points the app at the portal before it starts.
        public static void Start()
        {
            var portal = Environment.GetEnvironmentVariable("PORTAL_URL") ?? "http://127.0.0.1:5080/schoolportal/";
            Renrator.Helpers.Constants.LoginUrl = portal + "index.cshtml";
            Renrator.Helpers.Constants.SendTokenUrl = portal;
            Android.Phone.Boot(typeof(Renrator.Droid.MainApplication).Assembly);
        }

        // Runs one typed command on the main thread; returns what it shows.
        public static string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var output = "";
            Action command = words.FirstOrDefault() switch
            {
                null => () => { },
                "screen" => () => output = Screen.Show(),
                "type" => () => Screen.Type(int.Parse(words[1]), string.Join(" ", words.Skip(2))),
                "tap" => () => Screen.Tap(int.Parse(words[1])),
                "back" => () => Android.Phone.Activities.Last().OnBackPressed(),
                "link" => () => Screen.Link(words[1]),
                "net" => () => Connectivity.NetworkAccess = words[1] == "off" ? NetworkAccess.None : NetworkAccess.Internet,
                "push" => () => Push(words.Skip(1)),
                "notification" => () => Notification(int.Parse(words[1])),
                "home" => Android.Phone.Home,
                "open" => Android.Phone.Open,
                "wait" => null,
                _ => throw new ArgumentException("unknown command: " + words[0]),
            };
            if (command == null)
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
            else
                Android.Phone.Run(command);
            return output;
        }

        // A Firebase data message, key=value words (a word without '=' goes on with the value before it).
        static void Push(IEnumerable<string> words)
        {
            var data = new Dictionary<string, string>();
            var key = "";
            foreach (var word in words)
            {
                var at = word.IndexOf('=');
                if (at > 0)
                    data[key = word.Substring(0, at)] = word.Substring(at + 1);
                else if (key != "")
                    data[key] += " " + word;
            }
            foreach (Firebase.Messaging.FirebaseMessagingService service in Android.Phone.Services("com.google.firebase.MESSAGING_EVENT"))
                service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(data));
        }

        static void Notification(int number)
        {
            // The number counts from one, in posting order.
            var (id, notification) = Android.Phone.Notifications[number - 1];
            if (notification.AutoCancel)
                Android.Phone.Notifications.RemoveAt(number - 1);
            Android.Phone.StartActivity(notification.ContentIntent.Intent);
        }
    }
}
