using Xunit;

namespace Renrator.Tests
{
    /// <summary>
    /// Checks push handling in two cases. In front, a push that has a body shows a popup, prints
    /// "sound" and "vibrate", and the popup's Aceptar opens its link. In the background, a push is
    /// listed as a notification, and opening it shows the popup.
    /// </summary>
    public class PushTests : PhoneTest
    {
        [Fact]
        public void PushInFrontShowsPopupWhoseButtonOpensTheLink()
        {
            SignedIn();
            // A title-only push gives no popup; this is checked at once, before the next push.
            Run("push title=Aviso");
            Assert.DoesNotContain("popup:", Run("screen"));
            Run("push title=Aviso body=Clase suspendida link=" + PortalUrl + "Cursos.cshtml");
            var screen = WaitForScreen("popup: NotificationPopup");
            Assert.Contains("label: Aviso", screen);
            Assert.Contains("label: Clase suspendida", screen);
            // Carriage returns are removed so the check on "sound" followed by a newline works
            // with either line ending.
            Assert.Contains("sound\n", Output.Replace("\r", ""));
            Assert.Contains("vibrate", Output);

            Tap("button: Aceptar");
            Assert.DoesNotContain("popup:", WaitForScreen("web: " + PortalUrl + "Cursos.cshtml"));
        }

        [Fact]
        public void PushInBackgroundIsPostedAndOpeningItShowsPopup()
        {
            SignedIn();
            // "home" puts the app in the background, so the push is posted instead of shown.
            Run("home");
            Run("push title=Tarea body=Entregar el lunes");
            Assert.Contains("notification 1: Tarea: Entregar el lunes", Run("screen"));
            Assert.DoesNotContain("popup:", Run("screen"));

            Run("notification 1");
            var screen = WaitForScreen("popup: NotificationPopup");
            Assert.Contains("label: Entregar el lunes", screen);
            // Opening the notification removes it from the list.
            Assert.DoesNotContain("notification 1:", screen);
        }
    }
}
