/*
 * Empty message type; publishing it makes MainPage reload its web view.
 */
namespace Renrator.Models
{
    public class InternetRefresh
    {
    }
}
