/*
 * Downloads files on Android through the system DownloadManager and reports completion through
 * OnFileDownloaded. DownloadFile registers a DownloadCompleteReceiver that holds the event's
 * handlers, then queues a request that saves the file in the public Downloads directory. When the
 * system broadcasts a completed download, the receiver unregisters itself and raises the handlers
 * with a success result. OpenDownloadsFolder opens the system downloads screen. The assembly
 * attribute registers the class with the Xamarin.Forms DependencyService.
 */
using System;
using System.ComponentModel;
using System.IO;
using Renrator.Droid.Interface;
using Renrator.Interface;
using Renrator.Models;
using Android.App;
using Android.Content;
using static Android.App.DownloadManager;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidDownloader))]
namespace Renrator.Droid.Interface
{
    public class AndroidDownloader : IFileService
    {
        public AndroidDownloader() { }
        public event EventHandler OnFileDownloaded;

        string pathToNewFile = "";

        string _url = "";

        public void OpenDownloadsFolder()
        {
            var intent = new Intent("android.intent.action.VIEW_DOWNLOADS");
            // Starting an activity from the application context rather than from an activity
            // requires the new-task flag.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// Each call registers a receiver that unregisters itself once a download completes.
        /// </summary>
        public void DownloadFile(string url, string folder)
        {
            try
            {
                // The delegate passed here is the event's invocation list at this moment, so
                // handlers subscribed after this call are not notified by this receiver.
                Android.App.Application.Context.RegisterReceiver(new DownloadCompleteReceiver(OnFileDownloaded), new Android.Content.IntentFilter(Android.App.DownloadManager.ActionDownloadComplete));

                var filename = Path.GetFileName(new System.Uri(url).LocalPath);
                var downloadManager = (Android.App.DownloadManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.DownloadService);
                var uri = Android.Net.Uri.Parse(url);
                var request = new Android.App.DownloadManager.Request(uri);

                request.SetTitle(filename);
                request.SetDescription($"Downloading file: {filename}");
                request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, filename);
                // Keeps the system notification visible while downloading and after completion.
                request.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                downloadManager.Enqueue(request);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Maps an AsyncCompletedEventArgs result to DownloadEventArgs: any error reports false,
        /// otherwise true; nothing is raised when there are no subscribers.
        /// </summary>
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false));
                }
            }
            else
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(true));
                }
            }
        }
    }

    /// <summary>
    /// One-shot broadcast receiver that forwards the first download-complete broadcast it sees to
    /// the handler it was created with.
    /// </summary>
    public class DownloadCompleteReceiver : BroadcastReceiver
    {
        private EventHandler _eventHandler;
        public DownloadCompleteReceiver(EventHandler eventHandler) : base()
        {
            _eventHandler = eventHandler;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            String action = intent.Action;
            if (DownloadManager.ActionDownloadComplete.Equals(action))
            {
                // Unregistering before invoking the handler keeps each receiver from firing more
                // than once.
                context.UnregisterReceiver(this);
                _eventHandler(this, new DownloadEventArgs(true));
            }
        }
    }
}
