/*
 * Hosts the Xamarin.Forms app in an Android activity. OnCreate sets up Forms, loads the App and
 * hands the launching intent to the Firebase push plugin. OnNewIntent hands over each later
 * intent, so notification data is processed however the activity was reached.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.FirebasePushNotification;

namespace Renrator.Droid
{
    /// <summary>
    /// The Forms activity. SingleTop, so an opened notification reaches the running activity through OnNewIntent.
    /// </summary>
    [Activity(Label = "Académica", Icon = "@mipmap/icon", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms.Init must come before new App(), because Forms elements need its platform
            // setup.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());

            FirebasePushNotificationManager.ProcessIntent(this, Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent);
        }
    }
}
