using Xunit;

namespace Renrator.Tests
{
    /// <summary>
    /// Checks that a first start shows the login form once onboarding is closed. After a sign-in, a
    /// restart opens the main activity directly.
    /// </summary>
    public class StartTests : PhoneTest
    {
        [Fact]
        public void OpensLoginPageWithoutUserThenHomePageOnceStored()
        {
            Start();
            WaitForScreen("modal: OnboardingPage");
            Run("back");
            // These item numbers are the ones that "type" and "tap" use below.
            var screen = WaitForScreen("[1] entry (Usuario)");
            Assert.Contains("[2] entry (Contraseña)", screen);
            Assert.Contains("[3] button: Iniciar sesión", screen);

            Run("type 1 ana");
            Run("type 2 secreto");
            Run("tap 3");
            WaitForScreen("page: NavigationPage > MainPage");

            Restart();
            screen = WaitForScreen("activity: MainActivity");
            Assert.Contains("page: NavigationPage > MainPage", screen);
        }
    }
}
