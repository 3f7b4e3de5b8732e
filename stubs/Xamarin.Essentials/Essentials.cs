// Stand-in for Xamarin.Essentials: the served package throws off a device, so the phone's device features are
// written here: storage in DEVICE_DATA, the phone's network state, and what leaves the app printed.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory =>
            Environment.GetEnvironmentVariable("DEVICE_DATA") ?? Path.Combine(Path.GetTempPath(), "renrator-phone");
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static NetworkAccess access = NetworkAccess.Internet;

        // The phone's `net off` / `net on` set it, and each change is raised.
        public static NetworkAccess NetworkAccess
        {
            get => access;
            set
            {
                access = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public static class SecureStorage
    {
        static string PathOf(string key) => Path.Combine(FileSystem.AppDataDirectory, "secure", key);

        public static Task SetAsync(string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
            File.WriteAllText(PathOf(key), value);
            return Task.CompletedTask;
        }

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);

        public static bool Remove(string key)
        {
            var found = File.Exists(PathOf(key));
            File.Delete(PathOf(key));
            return found;
        }
    }

    // The phone has no other app: nothing can open a file, and what is opened leaves the app.
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(false);

        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("opened outside: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => Launcher.OpenAsync(uri);
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static partial class Permissions
    {
        public abstract class BasePermission { }

        public class StorageWrite : BasePermission { }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);
    }

    public static class Vibration
    {
        public static void Vibrate() => Console.WriteLine("vibrate");
    }

    public static class MainThread
    {
        // The phone's main loop, set when it starts.
        public static SynchronizationContext Context { get; set; }

        public static void BeginInvokeOnMainThread(Action action) => Context.Post(_ => action(), null);
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
