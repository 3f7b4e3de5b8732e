// Stand-in for Plugin.Settings (not served here): plain app settings, one file a key in DEVICE_DATA/settings.
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string values exist here, each in its own file, where the plugin also offers typed
    /// overloads.
    /// </summary>
    public interface ISettings
    {
        bool AddOrUpdateValue(string key, string value);
        string GetValueOrDefault(string key, string defaultValue);
        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            static string PathOf(string key) => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "settings", key);

            public bool AddOrUpdateValue(string key, string value)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
                File.WriteAllText(PathOf(key), value);
                return true;
            }

            public string GetValueOrDefault(string key, string defaultValue) =>
                File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : defaultValue;

            public void Remove(string key)
            {
                if (File.Exists(PathOf(key)))
                    File.Delete(PathOf(key));
            }
        }
    }
}
