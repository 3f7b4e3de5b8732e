/*
 * Android renderer for CustomWebView that configures the native WebView and serves two requests
 * raised by the element. OnLoadUrl posts a form-encoded login with the given credentials to
 * Constants.LoginUrl, and OnGetCookies reads the cookies stored for a URL and returns them through
 * the element's OnGetCookiesDone. The current element is kept in _customWeb so the cookie handler
 * can reach that callback.
 */
using System;
using System.Text;
using Renrator.Helpers;
using Renrator.Models;
using Renrator.Renderers;
using Android.Content;
using Android.Webkit;
using Newtonsoft.Json;
using Xamarin.Forms.Platform.Android;
using static Java.Net.Proxy;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomWebView), typeof(Renrator.Droid.Renderers.CustomWebViewRenderer))]
namespace Renrator.Droid.Renderers
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Set to the new element in OnElementChanged; View_OnGetCookies reads it to call back.
        /// </summary>
        private CustomWebView _customWeb;

        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            var view = e.NewElement as CustomWebView;
            // Handlers move from the old element to each new one.
            if (e.OldElement is CustomWebView oldView)
            {
                oldView.OnLoadUrl -= OnLoadUrl;
                oldView.OnGetCookies -= View_OnGetCookies;
            }
            if (e.NewElement != null)
            {
                Control.Settings.SetSupportMultipleWindows(false);
                var client = new WebChromeClient();
                Control.Settings.AllowFileAccess = true;
                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.DomStorageEnabled = true;
                // JavaScript and DOM storage are enabled, while file URLs are denied access to
                // other file or web content.
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                Control.Settings.AllowFileAccessFromFileURLs = false;

                _customWeb = view;
                view.OnLoadUrl += OnLoadUrl;
                view.OnGetCookies += View_OnGetCookies;

                // Allows pinch zoom without on-screen buttons; overview mode together with the
                // wide viewport fits the page to the screen width.
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
                Control.Settings.LoadWithOverviewMode = true;
                Control.Settings.UseWideViewPort = true;
            }
        }

        private void View_OnGetCookies(object sender, string loginUrl)
        {
            string cookie = CookieManager.Instance.GetCookie(loginUrl);
            // The callback runs only when a cookie string exists; if there are no cookies for the
            // URL, the element gets no answer.
            if (_customWeb.OnGetCookiesDone != null && !string.IsNullOrEmpty(cookie))
            {
                _customWeb.OnGetCookiesDone(sender, cookie);
            }
        }

        private void OnLoadUrl(object sender, AuthModel model)
        {
            // Each value is percent-escaped and null counts as empty, e.g. user "a b&c" becomes
            // "txtUserName=a%20b%26c&txtPassword=...&player_id=asada".
            string postDataString = "txtUserName=" + Uri.EscapeDataString(model.Username ?? string.Empty) + "&txtPassword=" + Uri.EscapeDataString(model.Password ?? string.Empty) + "&player_id=asada";

            var postData = System.Text.Encoding.UTF8.GetBytes(postDataString);

            // PostUrl loads the URL with these bytes as the POST body, so the response replaces
            // the current page.
            Control.PostUrl(Constants.LoginUrl, postData);
        }

        private void OnSendToken(object sender, string token)
        {
            TokenModel model = new TokenModel()
            {
                token = token
            };

            string serializedModel = JsonConvert.SerializeObject(model);

            var postData = Encoding.UTF8.GetBytes(serializedModel);
            Control.PostUrl(Constants.SendTokenUrl, postData);
        }
    }
}
