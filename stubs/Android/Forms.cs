// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the Forms activity that shows the app's pages, the web
// view renderer, and `screen`: what the phone shows of the pages, popups, alert, loader and notifications.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        /// <summary>
        /// The activity and bundle are ignored, and only renderers exported with
        /// ExportRendererAttribute are registered.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class NoTicker : Ticker
        {
            /// <summary>
            /// Starting and stopping the ticker does nothing here, whereas on Android it drives
            /// animation frames.
            /// </summary>
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Phone.IsMainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// This stub is always Light, whatever the phone's setting, unlike Android.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
            public Ticker CreateTicker() => new NoTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            /// <summary>
            /// Named colours give Default and every named size is 14 here, whereas Android looks
            /// them up.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            /// <summary>
            /// Every native size comes back empty here, whereas Android measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            /// <summary>
            /// Loading a stream from a uri and opening isolated storage both throw
            /// NotSupportedException in this stub, whereas both work on Android.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            /// <summary>
            /// The uri is only printed here, whereas Android would open it in another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("opened outside: " + uri);
            public void QuitApplication() { }
            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                new Timer(_ => Phone.Post(() => { if (callback()) StartTimer(interval, callback); }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    // Shows the element's source in an Android web view; each page start is the element's Navigating (a cancel
    // stops it), each finish its Navigated.
    public class WebViewRenderer : IRegisterable, IWebViewDelegate
    {
        public WebViewRenderer(Context context) { }

        public global::Android.Webkit.WebView Control { get; private set; }
        public WebView Element { get; private set; }
        IWebViewController Controller => Element;

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e) { }

        internal void SetElement(WebView element)
        {
            Element = element;
            Control = new global::Android.Webkit.WebView();
            Control.PageStarted = url =>
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                Controller.SendNavigating(args);
                return !args.Cancel;
            };
            Control.PageFinished = (url, loaded) =>
            {
                Controller.CanGoBack = Control.CanGoBack();
                Controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url,
                    loaded ? WebNavigationResult.Success : WebNavigationResult.Failure));
            };
            Controller.GoBackRequested += (s, e) =>
            {
                Control.GoBack();
                Controller.CanGoBack = Control.CanGoBack();
            };
            Controller.ReloadRequested += (s, e) => Control.Reload();
            Element.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    Element.Source?.Load(this);
            };
            OnElementChanged(new ElementChangedEventArgs<WebView>(null, element));
            Element.Source?.Load(this);
        }

        public void LoadUrl(string url) => Control.LoadUrl(url);
        /// <summary>
        /// Inline HTML is ignored here, so an HtmlWebViewSource shows nothing, whereas Android
        /// loads the markup.
        /// </summary>
        public void LoadHtml(string html, string baseUrl) { }
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool paused;

        Page Top => application.MainPage.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;

        /// <summary>
        /// Nothing native is drawn here: pages are only rendered for Screen and the lifecycle
        /// events are wired up, unlike the Android activity.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            this.application = application;
            Screen.Application = application;
            // An alert of a page that is shown goes on top of those already up, as dialogs stack on Android.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                if (Shown(page))
                    Screen.Alerts.Add(alert);
            });
            application.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    application.MainPage?.SendDisappearing();
            };
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            application.ModalPushed += (s, e) =>
            {
                var modals = application.MainPage.Navigation.ModalStack;
                (modals.Count > 1 ? modals[modals.Count - 2] : application.MainPage).SendDisappearing();
                Show(e.Modal);
            };
            application.ModalPopped += (s, e) =>
            {
                e.Modal.SendDisappearing();
                Top.SendAppearing();
            };
            Screen.Render(application.MainPage);
            foreach (var modal in application.MainPage.Navigation.ModalStack)
                Screen.Render(modal);
            Top.SendAppearing();
            application.SendStart();
        }

        bool Shown(Page page) => page == application.MainPage || application.MainPage.Navigation.ModalStack.Contains(page)
            || page.Parent is Page parent && Shown(parent);

        static void Show(Page page)
        {
            Screen.Render(page);
            page.SendAppearing();
        }

        protected override void OnPause()
        {
            paused = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            if (paused)
                application?.SendResume();
            paused = false;
        }

        public override void OnBackPressed()
        {
            var page = Top;
            if (page.SendBackButtonPressed())
                return;
            if (page != application.MainPage)
                application.MainPage.Navigation.PopModalAsync();
            else
                base.OnBackPressed();
        }
    }

    // What the phone shows: the layers of pages, and the top one's views, each button and entry numbered.
    public static class Screen
    {
        internal static Application Application;
        internal static readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        static readonly ConditionalWeakTable<Element, WebViewRenderer> renderers = new ConditionalWeakTable<Element, WebViewRenderer>();

        // Creates the registered renderer of each element in the tree that has none yet.
        internal static void Render(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (!renderers.TryGetValue(element, out _) && Registrar.Registered.GetHandlerTypeForObject(element) is Type type
                && typeof(WebViewRenderer).IsAssignableFrom(type))
            {
                var renderer = (WebViewRenderer)Activator.CreateInstance(type, Phone.Application);
                renderers.Add(element, renderer);
                renderer.SetElement((WebView)element);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Render(child);
        }

        static Page TopPage => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault()
            ?? Application.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.MainPage;

        static string Name(Page page) => page is NavigationPage navigation ? "NavigationPage > " + Name(navigation.CurrentPage) : page.GetType().Name;

        static List<object> Build(List<string> lines)
        {
            var items = new List<object>();
            lines.Add("activity: " + Phone.Activities.LastOrDefault()?.GetType().Name);
            if (Application?.MainPage == null)
                return items;
            lines.Add("page: " + Name(Application.MainPage));
            lines.AddRange(Application.MainPage.Navigation.ModalStack.Select(m => "modal: " + Name(m)));
            lines.AddRange(PopupNavigation.Instance.PopupStack.Select(p => "popup: " + Name(p)));
            if (Alerts.LastOrDefault() is AlertArguments alert)
            {
                lines.Add($"alert: {alert.Title}: {alert.Message}");
                foreach (var (text, result) in new[] { (alert.Accept, true), (alert.Cancel, false) })
                    if (text != null)
                    {
                        items.Add(result);
                        lines.Add($"  [{items.Count}] {text}");
                    }
            }
            else
                Walk(TopPage, lines, items);
            if (global::AndroidHUD.AndHUD.Shared.CurrentDialog?.IsShowing == true)
                lines.Add("loader: " + global::AndroidHUD.AndHUD.Shared.Status);
            for (var i = 0; i < Phone.Notifications.Count; i++)
                lines.Add($"notification {i + 1}: {Phone.Notifications[i].Notification.Title}: {Phone.Notifications[i].Notification.Text}");
            return items;
        }

        static void Walk(Element element, List<string> lines, List<object> items)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    lines.Add("  label: " + label.Text);
                    break;
                case Entry entry:
                    items.Add(entry);
                    lines.Add($"  [{items.Count}] entry ({entry.Placeholder}): {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}");
                    break;
                case Button button:
                    items.Add(button);
                    lines.Add($"  [{items.Count}] button: {button.Text}");
                    break;
                case Image image:
                    lines.Add("  image: " + (image.Source as FileImageSource)?.File);
                    break;
                case CarouselView carousel:
                    var slides = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    lines.Add($"  carousel: {carousel.Position + 1} of {slides.Count}");
                    if (carousel.Position < slides.Count && carousel.ItemTemplate?.CreateContent() is View slide)
                    {
                        slide.BindingContext = slides[carousel.Position];
                        Walk(slide, lines, items);
                    }
                    break;
                case WebView web when renderers.TryGetValue(web, out var renderer) && renderer.Control.Current is var page && page != null:
                    lines.Add("  web: " + page.Url);
                    lines.Add("    title: " + page.Title);
                    lines.Add("    text: " + page.Text);
                    lines.AddRange(page.Links.Select(link => "    link: " + link));
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, lines, items);
        }

        public static string Show()
        {
            var lines = new List<string>();
            Build(lines);
            return string.Join(System.Environment.NewLine, lines);
        }

        static object Item(int number)
        {
            var items = Build(new List<string>());
            if (number < 1 || number > items.Count)
                throw new ArgumentException("no item " + number + " on the screen");
            return items[number - 1];
        }

        public static void Tap(int number)
        {
            switch (Item(number))
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    break;
                case bool result:
                    var alert = Alerts.Last();
                    Alerts.Remove(alert);
                    alert.SetResult(result);
                    break;
                default:
                    throw new ArgumentException("item " + number + " can't be tapped");
            }
        }

        public static void Type(int number, string text)
        {
            if (!(Item(number) is Entry entry))
                throw new ArgumentException("item " + number + " can't be typed in");
            entry.Text = text;
        }

        // Taps a link in the web view of the top page.
        public static void Link(string url)
        {
            var web = ((IElementController)TopPage).Descendants().OfType<WebView>().FirstOrDefault(w => renderers.TryGetValue(w, out _))
                ?? throw new ArgumentException("no web view on the screen");
            renderers.TryGetValue(web, out var renderer);
            renderer.Control.LoadUrl(url);
        }
    }
}
