/*
 * Firebase messaging service that only writes a debug log line when a new registration token is
 * issued; it does not store or send the token.
 */
using Firebase.Iid;
using Android.App;
using Xamarin.Forms;
using Android.Util;

namespace Renrator.Droid
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : Firebase.Messaging.FirebaseMessagingService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            Log.Debug(TAG, "Refreshed token.");
        }
    }
}
