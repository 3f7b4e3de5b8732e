using Xunit;

namespace Renrator.Tests
{
    /// <summary>
    /// Checks that the offline modal covers the main page while the network is off and closes once
    /// it is back. After a restart the modal is shown again, and the stored sign-in is sent on
    /// reconnect.
    /// </summary>
    public class ConnectivityTests : PhoneTest
    {
        [Fact]
        public void OfflineNoticeGoesWhenOnlineAgainAndTheWebViewLoads()
        {
            SignedIn();
            Run("net off");
            // The setter raises ConnectivityChanged on every set, so the same offline state
            // arrives twice.
            Run("net off");
            Assert.Contains("page: NavigationPage > MainPage", WaitForScreen("modal: InternetPage"));
            // Only output printed after "net on" is searched.
            var mark = Output.Length;
            Run("net on");
            WaitFor(() => Output.Substring(mark), "GET /schoolportal/Welcome.cshtml");
            Assert.DoesNotContain("modal:", WaitForScreen("web: "));

            Restart();
            Run("net off");
            WaitForScreen("modal: InternetPage");
            mark = Output.Length;
            Run("net on");
            WaitFor(() => Output.Substring(mark), "login ana");
            WaitForScreen("text: Bienvenido, ana");
        }
    }
}
