using System.IO;
using Xunit;

namespace Renrator.Tests
{
    /// <summary>
    /// Checks sign-in against the portal. A wrong password brings the login page back and stores
    /// nothing. The right one opens the welcome page and survives a restart. The Logout page
    /// deletes the stored credentials.
    /// </summary>
    public class SignInTests : PhoneTest
    {
        [Fact]
        public void WrongPasswordBringsLoginBackRightOneSignsInAndLogoutForgetsIt()
        {
            // SecureStorage keeps each key as a file under DEVICE_DATA/secure.
            var credentials = Path.Combine(Data, "secure", "Credentials");
            Start();
            SignIn("ana", "mala");
            WaitForOutput("login refused for ana");
            WaitForScreen("page: LoginPage");
            Assert.False(File.Exists(credentials));

            SignIn("ana", "secreto");
            var screen = WaitForScreen("text: Bienvenido, ana");
            Assert.Contains("web: " + PortalUrl + "Welcome.cshtml", screen);
            Assert.Contains("login ana", Output);

            Restart();
            // Stored credentials must reach the main page within 5 s after a restart.
            WaitForScreen("page: NavigationPage > MainPage", 5);
            WaitForScreen("text: Bienvenido, ana");

            Run("link " + PortalUrl + "Logout.cshtml");
            WaitForScreen("page: LoginPage");
            Assert.False(File.Exists(credentials));
        }
    }
}
