using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Renrator.Tests
{
    /// <summary>
    /// Checks push-token registration. A signed-in phone saves its token through the portal, and
    /// the endpoint refuses a client with no session. An unreachable endpoint causes no crash. With
    /// the stored token deleted, the next Welcome load sends the live token.
    /// </summary>
    public class TokenTests : PhoneTest
    {
        [Fact]
        public void SignedInPhoneRegistersItsTokenWhichNeedsASession()
        {
            SignedIn();
            // This is the token the phone printed during sign-in; \w+ stops at the first non-word
            // character.
            var token = Regex.Match(Output, "firebase token: (\\w+)").Groups[1].Value;
            WaitForOutput($"token {token} saved for ana");

            // A bare HttpClient carries no session cookie, so the portal must answer 401.
            using var http = new HttpClient();
            var response = http.PostAsync(PortalUrl + "Views/Shared/Utility.aspx/guardaTokenUsuario",
                new StringContent("{\"token\":\"" + token + "\"}", Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);

            // A token endpoint that can't be reached is no crash, and the next Welcome page sends it.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 picks a free port. Stopping the listener leaves a port that refuses
            // connections.
            closed.Start();
            Helpers.Constants.SendTokenUrl = $"http://127.0.0.1:{((IPEndPoint)closed.LocalEndpoint).Port}/schoolportal/";
            closed.Stop();
            // Going to another page first makes the next link a fresh Welcome load, which sends
            // the token.
            Run("link " + PortalUrl + "Cursos.cshtml");
            WaitForScreen("web: " + PortalUrl + "Cursos.cshtml");
            Run("link " + PortalUrl + "Welcome.cshtml");
            WaitForScreen("web: " + PortalUrl + "Welcome.cshtml");
            // The real endpoint is restored for the rest of the test.
            Helpers.Constants.SendTokenUrl = PortalUrl;

            // With no saved token the live push token is sent.
            File.Delete(Path.Combine(Data, "secure", "Token"));
            var mark = Output.Length;
            Run("link " + PortalUrl + "Welcome.cshtml");
            WaitFor(() => Output.Substring(mark), " saved for ana");
            Assert.Contains($"token {token} saved for ana", Output.Substring(mark));
            // An E/AndroidRuntime line anywhere in the output would mean a crash was logged.
            Assert.DoesNotContain("E/AndroidRuntime", Output);
        }
    }
}
