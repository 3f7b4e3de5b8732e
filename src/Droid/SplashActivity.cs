/*
 * Launcher activity shown with the splash theme. Each time it resumes, it starts a background task
 * that waits one second and then starts MainActivity. NoHistory keeps it off the back stack, so
 * Back from MainActivity does not return to the splash. Screen size and orientation changes are
 * declared as handled, so these do not restart the activity or the wait.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Content.PM;
using Android.Util;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;

namespace Renrator.Droid
{
    [Activity(Label = "Académica", MainLauncher = true, Icon = "@mipmap/icon", Theme = "@style/MainTheme.Splash", RoundIcon = "@mipmap/ic_launcher_round",
        NoHistory = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SplashActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The task finishes when SimulateStartup reaches its first await; the delay and the
            // start of MainActivity continue after that, and every resume starts another run.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        public override void OnMultiWindowModeChanged(bool isInMultiWindowMode)
        {
            base.OnMultiWindowModeChanged(isInMultiWindowMode);
        }

        // Simulates background work that happens behind the splash screen
        async void SimulateStartup()
        {
            Log.Debug(TAG, "Performing some startup work that takes a bit of time.");
            await Task.Delay(1000); // Simulate a bit of startup work.
            Log.Debug(TAG, "Startup work is finished - starting MainActivity.");
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
