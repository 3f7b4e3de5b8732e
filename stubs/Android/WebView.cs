// Stand-in for Android.Webkit: a web view that loads pages over the phone's network, follows redirects, keeps
// cookies in CookieManager and a back list, and keeps each page's title, text and links for `screen`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Android.Webkit
{
    /// <summary>
    /// Keeps a back list of pages read with regular expressions. Load follows Location headers
    /// itself, stores Set-Cookie in CookieManager's container, and drops a response once a newer
    /// load or GoBack has bumped the load counter. The settings are only stored, and no script is
    /// run.
    /// </summary>
    public class WebSettings
    {
        public bool AllowFileAccess { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public void SetSupportMultipleWindows(bool support) { }
    }

    public class WebChromeClient { }

    public class CookieManager
    {
        public static CookieManager Instance { get; internal set; } = new CookieManager();
        internal readonly CookieContainer Jar = new CookieContainer();
        public string GetCookie(string url) => Jar.GetCookieHeader(new Uri(url));
    }

    public class WebView
    {
        public class Page
        {
            public string Url, Title, Text;
            public List<string> Links = new List<string>();
        }

        readonly List<Page> history = new List<Page>();
        int loads;

        // A page start (false stops it) and a finish (the final URL, and whether it loaded).
        internal Func<string, bool> PageStarted;
        internal Action<string, bool> PageFinished;

        public WebSettings Settings { get; } = new WebSettings();
        public Page Current => history.LastOrDefault();
        public bool CanGoBack() => history.Count > 1;
        public void LoadUrl(string url) => Load(HttpMethod.Get, url, null);
        public void PostUrl(string url, byte[] postData) => Load(HttpMethod.Post, url, postData);

        public void Reload()
        {
            if (Current != null)
                Load(HttpMethod.Get, Current.Url, null);
        }

        // Shows the page before from the back list, as it was.
        public void GoBack()
        {
            loads++;
            if (CanGoBack())
                history.RemoveAt(history.Count - 1);
        }

        async void Load(HttpMethod method, string url, byte[] postData)
        {
            var load = ++loads;
            var page = new Page { Url = url };
            try
            {
                while (true)
                {
                    if (PageStarted?.Invoke(url) == false)
                        return;
                    var request = new HttpRequestMessage(method, url);
                    var cookie = CookieManager.Instance.GetCookie(url);
                    // CookieContainer gives an empty string when no cookie matches, where
                    // Android's getCookie gives null.
                    if (cookie != "")
                        request.Headers.Add("Cookie", cookie);
                    if (postData != null)
                        request.Content = new ByteArrayContent(postData) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
                    var response = await Phone.Send(request);
                    if (load != loads)
                        return;
                    foreach (var header in response.Headers.TryGetValues("Set-Cookie", out var values) ? values : new string[0])
                        CookieManager.Instance.Jar.SetCookies(new Uri(url), header);
                    if (response.Headers.Location == null)
                    {
                        if (response.Content.Headers.ContentType?.MediaType == "text/html")
                            Read(page, url, await response.Content.ReadAsStringAsync());
                        Show(page, response.IsSuccessStatusCode);
                        return;
                    }
                    url = new Uri(new Uri(url), response.Headers.Location).ToString();
                    // Every redirect becomes a GET here, even a 307 or 308 that a browser would
                    // repeat as a POST.
                    method = HttpMethod.Get;
                    postData = null;
                    page.Url = url;
                }
            }
            catch (HttpRequestException e)
            {
                if (load != loads)
                    return;
                page.Title = "Página web no disponible";
                page.Text = e.Message;
                Show(page, false);
            }
        }

        void Show(Page page, bool loaded)
        {
            if (Current?.Url == page.Url)
                history.RemoveAt(history.Count - 1);
            history.Add(page);
            PageFinished?.Invoke(page.Url, loaded);
        }

        static void Read(Page page, string url, string html)
        {
            page.Title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.Singleline).Groups[1].Value;
            var body = Regex.Match(html, "<body[^>]*>(.*)</body>", RegexOptions.Singleline).Groups[1].Value;
            page.Text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]+>", " ")), @"\s+", " ").Trim();
            page.Links = Regex.Matches(html, "href=\"([^\"]+)\"").Select(m => new Uri(new Uri(url), WebUtility.HtmlDecode(m.Groups[1].Value)).ToString()).ToList();
        }
    }
}
