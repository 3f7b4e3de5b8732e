/*
 * Username and password saved as JSON and passed to the web view for sign-in.
 */
namespace Renrator.Models
{
    public class AuthModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
