/*
 * Shows and hides an AndHUD progress dialog over the current activity. Show does nothing while a
 * dialog is already showing, so repeated calls do not stack dialogs, and Hide dismisses only a
 * dialog that is showing. Both swallow every exception, so a failing dialog never reaches the
 * caller.
 */
using Renrator.Droid.Interface;
using Renrator.Interface;
using AndroidHUD;
using Xamarin.Forms;
using Plugin.CurrentActivity;

[assembly: Dependency(typeof(LoaderImpl))]
namespace Renrator.Droid.Interface
{
    public class LoaderImpl : ILoaderInterface
    {

        public void Hide()
        {
            try
            {
                if (AndHUD.Shared.CurrentDialog != null)
                {
                    if (AndHUD.Shared.CurrentDialog.IsShowing)
                    {
                        AndHUD.Shared.Dismiss();
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        public void Show(string title = "Loading")
        {
            try
            {
                if (AndHUD.Shared.CurrentDialog == null || !AndHUD.Shared.CurrentDialog.IsShowing)
                {
                    // The black mask dims the screen behind the dialog; the activity comes from
                    // CrossCurrentActivity, which MainApplication initializes at startup.
                    AndHUD.Shared.Show(CrossCurrentActivity.Current.Activity, title, maskType: MaskType.Black);
                }
            }
            catch (System.Exception)
            {

            }
        }
    }
}
