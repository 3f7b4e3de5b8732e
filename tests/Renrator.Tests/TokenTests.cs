using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Renrator.Tests
{
    public class TokenTests : PhoneTest
    {
        [Fact]
        public void SignedInPhoneRegistersItsTokenWhichNeedsASession()
        {
            SignedIn();
            var token = Regex.Match(Output, "firebase token: (\\w+)").Groups[1].Value;
            WaitForOutput($"token {token} saved for ana");

            using var http = new HttpClient();
            var response = http.PostAsync(PortalUrl + "Views/Shared/Utility.aspx/guardaTokenUsuario",
                new StringContent("{\"token\":\"" + token + "\"}", Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }
    }
}
