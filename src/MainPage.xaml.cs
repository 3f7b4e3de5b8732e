/*
 * Shows the portal in a custom web view and controls where it may go. The constructor wires
 * navigation, download and cookie events. LoadPage then raises OnLoadUrl with the stored
 * credentials after a five-second wait. Navigating sorts each URL into rules: cancel, open
 * outside, document view, logout or stay in the app, and it toggles the top bar buttons. Navigated
 * records the current URL, starts the token send on a Welcome page and returns to login on the
 * login page. The token send first raises OnGetCookies; the OnGetCookiesDone reply supplies the
 * cookie header for the HTTP post.
 */
using Renrator.Interface;
using Renrator.Models;
using Renrator.Renderers;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text;
using Newtonsoft.Json;
using Renrator.Helpers;
using System.Net.Http;
using Plugin.FirebasePushNotification;

namespace Renrator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Set when LoadPage finds no internet access.
        /// </summary>
        bool _loadingAfterConnectionError;
        /// <summary>
        /// Credentials kept so OnAppearing can repeat the load.
        /// </summary>
        AuthModel _authModel;
        /// <summary>
        /// True when the load request had no listener, or when the device was offline; OnAppearing
        /// then calls LoadPage again.
        /// </summary>
        bool _loadedData;

        /// <summary>
        /// Last URL reported by Navigated; the download button acts on it.
        /// </summary>
        string _currentUrl;
        /// <summary>
        /// Original document URL kept while the viewer page wraps it, so the download fetches the
        /// file and not the viewer page.
        /// </summary>
        private string _urlToDownload;

        /// <summary>
        /// Platform file service resolved once; its OnFileDownloaded event closes the loader shown
        /// in DownloadFileFromUrl.
        /// </summary>
        readonly IFileService downloader = DependencyService.Get<IFileService>();

        public MainPage(AuthModel authModel)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            webViewCustom.Navigating += WebViewCustom_Navigating;
            webViewCustom.Navigated += WebViewCustom_Navigated;

            topNavigation.IsVisibleBackButton = false;
            topNavigation.Command = new Command(WebViewBack);
            topNavigation.DownloadCommand = new Command(DownloadFileFromUrl);

            _authModel = authModel;
            // When online, LoadPage yields at its five-second delay, so the handlers attached
            // below are in place before OnLoadUrl fires.
            LoadPage(authModel);

            // Any sender of the InternetRefresh message reloads the current page.
            MessagingCenter.Subscribe<Models.InternetRefresh>(this, "InternetRefresh", (obj) =>
            {
                webViewCustom.Reload();
            });

            RequestPermissions();
            webViewCustom.OnGetCookiesDone += WebViewCustom_OnGetCookiesDone;

            downloader.OnFileDownloaded += Downloader_OnFileDownloaded;
        }

        /// <summary>
        /// Asks for storage write permission, checks the result, and asks once more if it is still
        /// not granted; the constructor does not wait for this.
        /// </summary>
        private async void RequestPermissions()
        {
            await Permissions.RequestAsync<Permissions.StorageWrite>();
            var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status != PermissionStatus.Granted)
                await Permissions.RequestAsync<Permissions.StorageWrite>();
        }

        /// <summary>
        /// On each return to the page while _loadedData is true, for example after an offline
        /// start, the load is tried again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_loadedData)
            {
                LoadPage(_authModel);
            }
        }

        /// <summary>
        /// Online: waits five seconds, then raises OnLoadUrl with the credentials; if nothing
        /// listens, _loadedData stays true so OnAppearing retries. Offline: sets both flags so the
        /// next appearance retries.
        /// </summary>
        async void LoadPage(AuthModel authModel)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await Task.Delay(5000);

                _loadedData = webViewCustom.OnLoadUrl == null;
                webViewCustom.OnLoadUrl?.Invoke(this, authModel);
            }
            else
            {
                _loadingAfterConnectionError = true;
                _loadedData = true;
            }
        }

        bool isFirstTime = true;

        /// <summary>
        /// Rules run in order, and only some branches return. Cancel is set before any await, as the
        /// web view reads it when the handler returns.
        /// </summary>
        async void WebViewCustom_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Cancels any URL that contains no "http", and the blank page.
            if (!e.Url.Contains("http") || e.Url.Equals("about:blank"))
            {
                e.Cancel = true;
                return;
            }

            // Any URL containing "Security" opens outside the app.
            if (e.Url.Contains("Security"))
            {
                e.Cancel = true;
                await Launcher.OpenAsync(e.Url);

                return;
            }

            // Meeting and chat links go to the system launcher so an outside app or browser
            // handles them.
            if (e.Url.StartsWith("https://zoom.us") || e.Url.Contains("zoom.us/") || e.Url.Contains("zoomus/")
            || e.Url.StartsWith("https://meet.google") || e.Url.StartsWith("https://teams.live") || e.Url.Contains("https://wa.me")
            || e.Url.StartsWith("whatsapp://", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                await Launcher.OpenAsync(e.Url);

                return;
            }
            else if(e.Url.Equals("https://schoolportal.example/") || e.Url.Equals("http://schoolportal.example/")
            || e.Url.Equals("https://www.schoolportal.example/") || e.Url.Equals("http://www.schoolportal.example/") 
            || e.Url.Equals("http://www.partnerschool.example/"))
            {
                SettingsHelper.RemoveCredentials();
                App.GoLoginPage();
            }
            else if (e.Url.Equals("https://www.schoolportal.example/index.cshtml") || e.Url.Contains("Welcome"))
            {
                topNavigation.IsVisibleBackButton = false;
                topNavigation.IsVisibleDownloadButton = false;

                return;
            }
            else
            {
                // On Android, a URL containing a PDF or office extension, and not already on
                // drive.google.com, is shown through that viewer, and the original URL is kept for
                // download. For example, a link to a .pdf becomes the viewer address with the link
                // percent-encoded in its url parameter.
                if (Xamarin.Forms.Device.RuntimePlatform == "Android" && (e.Url.Contains(".pdf") || e.Url.Contains(".docx") || e.Url.Contains(".doc")
                || e.Url.Contains(".pptx") || e.Url.Contains(".xls") || e.Url.Contains(".xlsx")) && !e.Url.Contains("drive.google.com"))
                {
                    _urlToDownload = e.Url;
                    e.Cancel = true;

                    webViewCustom.Source = "https://drive.google.com/viewerng/viewer?embedded=true&url=" + Uri.EscapeDataString(e.Url);
                    topNavigation.IsVisibleDownloadButton = true;
                }
                else if(e.Url.EndsWith(".docx") || e.Url.EndsWith(".doc")
                || e.Url.EndsWith(".pptx") || e.Url.EndsWith(".ppt") || e.Url.EndsWith(".csv")
                || e.Url.EndsWith(".gif") || e.Url.EndsWith(".jpg") || e.Url.EndsWith(".jpeg") || e.Url.EndsWith(".mov")
                || e.Url.EndsWith(".png") || e.Url.EndsWith(".psd") || e.Url.EndsWith(".tar") || e.Url.EndsWith(".zip")
                || e.Url.EndsWith(".wav") || e.Url.EndsWith(".xls") || e.Url.EndsWith(".xlsx") || e.Url.EndsWith(".pdf")
                || e.Url.Contains("portalattachments.blob.core"))
                {
                    topNavigation.IsVisibleDownloadButton = true;
                }
                else if(!e.Url.Contains("schoolportal") && !e.Url.Contains("portalapp"))
                {
                    e.Cancel = true;
                    await Browser.OpenAsync(e.Url);
                }
                else
                {
                    topNavigation.IsVisibleBackButton = true;
                    topNavigation.IsVisibleDownloadButton = false;
                }
            }
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }

        private void ProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
        }

        private void WebViewCustom_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // A failed load steps back when it can, yet _currentUrl below still records the failed
            // URL.
            if (e.Result == WebNavigationResult.Failure && webViewCustom.CanGoBack)
            {
                webViewCustom.GoBack();
            }

            _currentUrl = e.Url;

            // A successful Welcome page triggers the push token send.
            if (e.Result == WebNavigationResult.Success && e.Url.Contains("Welcome"))
            {
                SendToken();
            }

            // A successful load of the login page clears credentials and shows the app's login
            // page.
            if (e.Result == WebNavigationResult.Success && e.Url.Equals(Constants.LoginUrl))
            {
                SettingsHelper.RemoveCredentials();

                App.GoLoginPage();
            }
        }

        /// <summary>
        /// Only checks that some token exists, saved or live. It then asks for the portal's
        /// cookies, and the post itself happens in WebViewCustom_OnGetCookiesDone.
        /// </summary>
        async void SendToken()
        {
            var token = await SettingsHelper.Token();

            if (string.IsNullOrEmpty(token))
            {
                token = CrossFirebasePushNotification.Current.Token;
            }

            if (!string.IsNullOrEmpty(token))
            {
                webViewCustom.OnGetCookies?.Invoke(this, Constants.SendTokenUrl);
            }
        }

        /// <summary>
        /// Posts the saved token, or else the live one, with the web view's cookies so the server ties
        /// it to the logged-in session. Automatic cookies are off so the header set by hand is the one
        /// sent.
        /// </summary>
        async void WebViewCustom_OnGetCookiesDone(object sender, string e)
        {
            // Token() maps empty to null, so ?? falls through to the live push token.
            var tokenModel = new TokenModel {
                token = await SettingsHelper.Token() ?? CrossFirebasePushNotification.Current.Token
            };

            var myContent = JsonConvert.SerializeObject(tokenModel);
            var stringContent = new StringContent(myContent, Encoding.UTF8, "application/json");

            Uri endpointAddress = new Uri(Constants.SendTokenUrl);

            var httpClientHandler = new HttpClientHandler()
            {
                UseCookies = false
            };

            using (var httpClient = new HttpClient(httpClientHandler))
            {
                httpClient.BaseAddress = endpointAddress;

                // The relative path resolves against BaseAddress, giving the base URL followed by
                // the endpoint path.
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.TokenEndpoint)
                {
                    Content = stringContent
                };

                // e is the cookie string delivered with OnGetCookiesDone, sent as the raw Cookie
                // header.
                request.Headers.Add("Cookie", e);

                // A network error or timeout is dropped; the next Welcome page sends the token again.
                try
                {
                    await httpClient.SendAsync(request);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Hides the download button as well; the next Navigating call sets it again as the page
        /// needs.
        /// </summary>
        void WebViewBack()
        {
            webViewCustom.GoBack();
            topNavigation.IsVisibleDownloadButton = false;
        }

        /// <summary>
        /// Gets the file behind the current page. For the viewer page, _urlToDownload restores the
        /// original file URL. If the system can open the URL, the URL is handed over on the main
        /// thread. Otherwise the platform downloader saves it, with a loader shown until
        /// OnFileDownloaded fires.
        /// </summary>
        async void DownloadFileFromUrl()
        {
            try
            {
                if(_currentUrl.Contains("drive.google.com"))
                {
                    _currentUrl = _urlToDownload;
                }

                if (await Launcher.CanOpenAsync(_currentUrl))
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Launcher.OpenAsync(_currentUrl);
                    });
                }
                else
                {
                    DependencyService.Get<ILoaderInterface>().Show("Descargando...");
                    downloader.DownloadFile(_currentUrl, "Académica");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoaderInterface>().Hide();
                await DisplayAlert("Error", "Ha ocurrido un error, por favor intente nuevamente, si el error persiste intente desde una computadora", "Ok");
            }
            return;
        }

        /// <summary>
        /// Hardware back walks the web history; returning true keeps the page from closing.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            webViewCustom.GoBack();

            return true;
        }

        /// <summary>
        /// Hides the loader first. DisplayAlert returns false for its second button, "Ver archivo",
        /// which opens the downloads folder; errors while opening it are ignored.
        /// </summary>
        async void Downloader_OnFileDownloaded(object sender, EventArgs e)
        {
            DependencyService.Get<ILoaderInterface>().Hide();

            if ((e as DownloadEventArgs).FileSaved)
            {
                var open = await DisplayAlert("Académica", "Archivo descargado con éxito", "Ok", "Ver archivo");

                try
                {
                    if (!open)
                    {
                        downloader.OpenDownloadsFolder();
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                await DisplayAlert("Académica", "Ha ocurrido un error al descargar el archivo", "Ok");
            }
        }

        /// <summary>
        /// Loads the link in the web view, which passes through the same Navigating rules.
        /// </summary>
        public void OpenLink(string link)
        {
            webViewCustom.Source = link;
        }

        void DownloadClicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
