/*
 * Picks the first page from stored credentials, covers the UI with a modal notice while the device
 * is offline, and turns Firebase push messages into in-app popups. The constructor checks
 * credentials, subscribes to connectivity changes and registers for push; OnStart then attaches
 * the plugin's events. IsForeground, set by the lifecycle overrides, decides whether an opened
 * notification shows a popup. Static fields hold the live App and home page so static methods and
 * OnClose can reach them, and OnClose opens a message's link on that home page.
 */
using Plugin.FirebasePushNotification;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Renrator.Views;

using Renrator.Models;
using Renrator.Helpers;

namespace Renrator
{
    public partial class App : Application, Interface.INotificationPopup
    {
        /// <summary>
        /// Non-null exactly while ValidateInternet has an offline notice pushed, so it serves both
        /// as the page and as the "notice showing" flag.
        /// </summary>
        private InternetPage _internetPage { get; set; }
        private static Application app;
        public bool IsForeground;
        public static MainPage _homePage;
        static EventHandler<FirebasePushNotificationTokenEventArgs> _tokenRefreshed;
        static EventHandler<FirebasePushNotificationDataEventArgs> _notificationReceived;

        public static Application CurrentApp { get { return app; } }

        public static NavigationPage NavigationPage { get; private set; }

        public App()
        {
            InitializeComponent();
            // Must be set before ValidateUser, because the page switches and ValidateInternet all
            // go through CurrentApp.
            app = this;
            IsForeground = true;

            // Async void: the constructor goes on to Firebase registration before the credentials
            // read finishes and before MainPage is set.
            ValidateUser();
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            InitializeFirebase();
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            ValidateInternet();
        }

        /// <summary>
        /// Every online event broadcasts InternetRefresh, whether or not a notice was shown; an
        /// offline event pushes the notice over whatever page is current.
        /// </summary>
        public async void ValidateInternet()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (_internetPage != null)
                {
                    // Cleared before awaiting the pop, so an offline event arriving during the pop
                    // pushes a fresh notice instead of being ignored.
                    _internetPage = null;
                    await CurrentApp.MainPage.Navigation.PopModalAsync();
                }

                MessagingCenter.Send(new InternetRefresh(), "InternetRefresh");
            }
            else
            {
                // One notice at a time: a further offline event while it shows pushes no other.
                if (_internetPage == null)
                {
                    _internetPage = new InternetPage();
                    await CurrentApp.MainPage.Navigation.PushModalAsync(_internetPage);
                }
            }
        }

        private async void ValidateUser()
        {
            // No stored credentials means the login page; otherwise the home page is built from
            // them.
            var authModel = await SettingsHelper.Credentials();

            if (authModel is null)
            {
                GoLoginPage();
            }
            else
            {
                GoHomePage(authModel);
                // At startup only a logged-in user gets the offline check; on the login page the
                // notice waits for the first connectivity change.
                ValidateInternet();
            }
        }
        protected override void OnStart()
        {
            IsForeground = true;

            // The plugin outlives each App, so the handlers attached last in this process are
            // detached first: one subscription per event and one popup per message.
            CrossFirebasePushNotification.Current.OnTokenRefresh -= _tokenRefreshed;
            CrossFirebasePushNotification.Current.OnNotificationReceived -= _notificationReceived;

            // The assignment inside += keeps the lambda in the static field so the next OnStart
            // can detach it.
            CrossFirebasePushNotification.Current.OnTokenRefresh += _tokenRefreshed = (s, p) =>
            {
                SaveToken(p.Token);
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += _notificationReceived = (s, p) =>
            {
                // Defaults apply when a key is missing; a present value that is not a string
                // becomes null through "as".
                var msg = string.Empty;
                var title = "Notificación";
                var link = string.Empty;

                if (p.Data.ContainsKey("body"))
                    msg = p.Data["body"] as string;
                if (p.Data.ContainsKey("title"))
                    title = p.Data["title"] as string;
                if (p.Data.ContainsKey("link"))
                    link = p.Data["link"] as string;

                // Received messages pop up regardless of IsForeground or login state, unlike
                // opened ones in HandlePushNotification.
                ShowForegroundPushNotification(title, msg, link);
            };

            // These are static method groups, so removing then adding leaves exactly one
            // subscription each.
            CrossFirebasePushNotification.Current.OnNotificationAction -= Current_OnNotificationAction;
            CrossFirebasePushNotification.Current.OnNotificationDeleted -= Current_OnNotificationDeleted;
            CrossFirebasePushNotification.Current.OnNotificationOpened -= Current_OnNotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationError -= Current_OnNotificationError;

            CrossFirebasePushNotification.Current.OnNotificationAction += Current_OnNotificationAction;
            CrossFirebasePushNotification.Current.OnNotificationDeleted += Current_OnNotificationDeleted;
            CrossFirebasePushNotification.Current.OnNotificationOpened += Current_OnNotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationError += Current_OnNotificationError;
        }

        protected override void OnSleep()
        {
            IsForeground = false;
        }

        protected override void OnResume()
        {
            IsForeground = true;
        }


        /// <summary>
        /// No await inside; any exception from building LoginPage is swallowed, leaving the
        /// previous page in place.
        /// </summary>
        public static async void GoLoginPage()
        {
            try
            {
                CurrentApp.MainPage = new LoginPage();
            }
            catch (Exception ex)
            {

            }
        }

        public static void GoHomePage(AuthModel authModel)
        {
            // Replaced on every call; OnClose always targets the most recent home page.
            _homePage = new MainPage(authModel);
            NavigationPage = new NavigationPage(_homePage)
            { BarTextColor = Color.White };

            CurrentApp.MainPage = NavigationPage;
        }

        private void InitializeFirebase()
        {
            CrossFirebasePushNotification.Current.RegisterForPushNotifications();
        }

        private static void Current_OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
            HandlePushNotification(e);
        }

        private static void Current_OnNotificationDeleted(object source, FirebasePushNotificationDataEventArgs e)
        {

        }

        private static void Current_OnNotificationAction(object source, FirebasePushNotificationResponseEventArgs e)
        {

        }

        public void ShowForegroundPushNotification(string title, string message, string link)
        {
            try
            {
                // The popup is built on the calling thread and only PushAsync is marshalled to the
                // main thread; vibration starts without waiting for the popup.
                var popup = new Views.NotificationPopup(this, title, message, link);

                Device.BeginInvokeOnMainThread(() =>
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                });

                VibratePush();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Does nothing without stored credentials; after a two-second wait it shows a popup only
        /// when the body is non-empty and the current App is in the foreground.
        /// </summary>
        public static async void HandlePushNotification(FirebasePushNotificationResponseEventArgs message)
        {
            try
            {
                var credentials = await SettingsHelper.Credentials();

                if (credentials == null)
                {
                    return;
                }

                await Task.Delay(2000);

                var Title = "";
                var Body = "";
                var Link = "";

                if (message != null && message.Data != null)
                {
                    // A present value that is not a string makes the cast throw; the catch below
                    // then drops the notification silently.
                    if (message.Data.Any(p => p.Key == "title"))
                        Title = (string)message.Data.FirstOrDefault(p => p.Key == "title").Value;

                    if (message.Data.Any(p => p.Key == "body"))
                        Body = (string)message.Data.FirstOrDefault(p => p.Key == "body").Value;

                    if (message.Data.Any(p => p.Key == "link"))
                        Link = (string)message.Data.FirstOrDefault(p => p.Key == "link").Value;


                    if (!string.IsNullOrEmpty(Body))
                    {
                        var app = (App)Xamarin.Forms.Application.Current;

                        if (app != null && app.IsForeground)
                        {
                            app.ShowForegroundPushNotification(Title, Body, Link);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void VibratePush()
        {
            try
            {
                // Uses the default duration; unsupported hardware and any other failure are
                // ignored.
                Vibration.Vibrate();
            }
            catch (FeatureNotSupportedException fnsEx)
            {
            }
            catch (Exception ex)
            {
            }
        }

        private static void Current_OnNotificationError(object source, FirebasePushNotificationErrorEventArgs e)
        {

        }

        /// <summary>
        /// The token-refresh handler does not await this, so it returns before the token is stored.
        /// </summary>
        public async Task SaveToken(string token)
        {
            await SettingsHelper.Token(token);
        }

        public void OnClose(string link)
        {
            // An empty link or a home page not yet built means closing the popup opens nothing.
            if (!string.IsNullOrEmpty(link) && _homePage != null)
            {
                _homePage.OpenLink(link);
            }
        }
    }
}
