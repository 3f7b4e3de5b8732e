/*
 * Saves and loads the login credentials and the push token, each under a fixed key. Each writer
 * and reader first tries secure storage and, if that call throws, falls back to the plain settings
 * store. A value written by the fallback is read back only when the secure read throws too.
 * Credentials are stored as JSON of the model. An empty or missing value reads as null, and
 * removal clears both stores.
 */
using Renrator.Models;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Renrator.Helpers
{
    public class SettingsHelper
    {
        /// <summary>
        /// Plain key-value store, used only when a secure storage call throws.
        /// </summary>
        static ISettings AppSettings => CrossSettings.Current;

        public static async Task Credentials(AuthModel authModel)
        {
            var data = JsonConvert.SerializeObject(authModel);

            try
            {
                await SecureStorage.SetAsync("Credentials", data);
            }
            catch(Exception ex)
            {
                // The fallback uses the same key, so the matching reader's fallback branch finds
                // it.
                AppSettings.AddOrUpdateValue("Credentials", data);
            }
        }

        public static async Task<AuthModel> Credentials()
        {
            try
            {
                var result = await SecureStorage.GetAsync("Credentials");

                // Empty counts as absent, so an empty string never reaches the deserializer.
                return (string.IsNullOrEmpty(result)) ? null : JsonConvert.DeserializeObject<AuthModel>(result);
            }
            catch(Exception ex)
            {
                var result = AppSettings.GetValueOrDefault("Credentials", (string)null);

                return (string.IsNullOrEmpty(result)) ? null : JsonConvert.DeserializeObject<AuthModel>(result);
            }
        }

        /// <summary>
        /// Forgets the credentials in both places they may have been stored.
        /// </summary>
        public static void RemoveCredentials()
        {
            SecureStorage.Remove("Credentials");
            AppSettings.Remove("Credentials");
        }

        public static async Task Token(string token)
        {
            try
            {
                await SecureStorage.SetAsync("Token", token);
            }
            catch (Exception ex)
            {
                AppSettings.AddOrUpdateValue("Token", token);
            }
        }

        public static async Task<string> Token()
        {
            try
            {
                var result = await SecureStorage.GetAsync("Token");

                // Empty becomes null, so callers such as the token post can chain ?? onto the
                // result.
                return (string.IsNullOrEmpty(result)) ? null : result;
            }
            catch (Exception ex)
            {
                var result = AppSettings.GetValueOrDefault("Token", (string)null);

                return (string.IsNullOrEmpty(result)) ? null : result;
            }
        }
    }
}
