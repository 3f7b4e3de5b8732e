/*
 * Portal addresses: the login page, the base address for token posts, and the relative token
 * endpoint.
 */
namespace Renrator.Helpers
{
    public class Constants
    {
        public static string LoginUrl = "https://www.schoolportal.example/index.cshtml";
        public static string SendTokenUrl = "https://www.schoolportal.example/";
        public static string TokenEndpoint = "Views/Shared/Utility.aspx/guardaTokenUsuario";
    }
}
