/*
 * Checks the first-run onboarding carousel on top of the login page. Item 1 advances through four
 * slides, turns into Finalizar on the last one, and closes the modal when tapped.
 */
using Xunit;

namespace Renrator.Tests
{
    public class OnboardingTests : PhoneTest
    {
        [Fact]
        public void ButtonGoesThroughFourSlidesThenLeavesLoginPage()
        {
            Start();
            var screen = WaitForScreen("modal: OnboardingPage");
            Assert.Contains("page: LoginPage", screen);
            Assert.Contains("carousel: 1 of 4", screen);
            Assert.Contains("label: Ahorra tiempo", screen);

            // Three taps on item 1 take the carousel from slide 1 to slide 4. Finalizar must not
            // show before the last slide.
            Run("tap 1");
            Run("tap 1");
            Assert.DoesNotContain("Finalizar", Run("screen"));
            Run("tap 1");
            screen = Run("screen");
            Assert.Contains("carousel: 4 of 4", screen);
            Assert.Contains("[1] button: Finalizar", screen);

            // Finalizar closes the modal and leaves the login page with its button as item 3.
            Run("tap 1");
            screen = WaitForScreen("[3] button: Iniciar sesión");
            Assert.DoesNotContain("modal:", screen);
        }
    }
}
