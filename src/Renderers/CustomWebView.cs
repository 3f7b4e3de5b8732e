/*
 * Web view with public delegate fields: MainPage invokes OnLoadUrl and OnGetCookies and subscribes
 * to OnGetCookiesDone.
 */
using Renrator.Models;
using System;
using Xamarin.Forms;

namespace Renrator.Renderers
{ 
    public class CustomWebView : WebView
    {
        public EventHandler<AuthModel> OnLoadUrl;
        public EventHandler<string> OnGetCookies;
        public EventHandler<string> OnGetCookiesDone;
        public EventHandler<string> OnDownloadFile;
        public EventHandler<string> OnSendToken;
    }
}
