/*
 * Checks how the signed-in web view handles links. Some links are dropped, some are handed to
 * Launcher, which prints "opened outside:", and portal pages load in the app with a back button.
 * For downloadable files a Descargar button is shown: a PDF link keeps the current page, while a
 * ZIP link also navigates to the file.
 */
using Xunit;

namespace Renrator.Tests
{
    public class BrowseTests : PhoneTest
    {
        [Fact]
        public void LinkRulesKeepLoadOrSendOutsideAndBackReturns()
        {
            SignedIn();
            var welcome = "web: " + PortalUrl + "Welcome.cshtml";

            Run("link mailto:ana@example.org");
            Run("link about:blank");
            Run("link https://zoom.us/j/123");
            Run("link https://www.example.org/");
            // This waits only for the last external link to print; the asserts after it then check
            // the earlier links.
            WaitForOutput("opened outside: https://www.example.org/");
            Assert.Contains("opened outside: https://zoom.us/j/123", Output);
            Assert.DoesNotContain("mailto", Output);
            // None of the four links may replace the Welcome page.
            Assert.Contains(welcome, Run("screen"));

            // A portal page loads in the app with Atrás and no Descargar. Both the on-screen Atrás
            // button and the "back" command must return to Welcome.
            Run("link " + PortalUrl + "Cursos.cshtml");
            var screen = WaitForScreen("web: " + PortalUrl + "Cursos.cshtml");
            Assert.Contains("button: Atrás", screen);
            Assert.DoesNotContain("button: Descargar", screen);
            Tap("button: Atrás");
            WaitForScreen(welcome);
            Run("link " + PortalUrl + "Cursos.cshtml");
            WaitForScreen("web: " + PortalUrl + "Cursos.cshtml");
            Run("back");
            WaitForScreen(welcome);

            // This page is on the portal, yet it is expected to go outside.
            Run("link " + PortalUrl + "Security/Clave.cshtml");
            WaitForOutput("opened outside: " + PortalUrl + "Security/Clave.cshtml");

            // The PDF link only adds Descargar over Welcome, and the portal logs no GET for the
            // file.
            Run("link " + PortalUrl + "files/horario.pdf");
            screen = WaitForScreen("button: Descargar");
            Assert.Contains(welcome, screen);
            Assert.DoesNotContain("GET /schoolportal/files/horario.pdf", Output);

            Run("link " + PortalUrl + "files/tareas.zip");
            screen = WaitForScreen("web: " + PortalUrl + "files/tareas.zip");
            Assert.Contains("button: Descargar", screen);
        }
    }
}
