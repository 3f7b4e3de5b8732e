/*
 * Callback contract invoked when a notification popup closes, receiving its link.
 */
namespace Renrator.Interface
{
    public interface INotificationPopup
    {
        void OnClose(string link);
    }
}
