/*
 * Checks that downloads save a copy of the portal's file, byte for byte, under
 * DEVICE_DATA/Download. The PDF's alert offers to view the file. The ZIP's alert is dismissed with
 * Ok.
 */
using System.IO;
using Xunit;

namespace Renrator.Tests
{
    public class DownloadTests : PhoneTest
    {
        [Fact]
        public void DocumentAndFileDownloadIntoDownloadFolder()
        {
            SignedIn();
            // The portal serves these files from the test's base directory, so they give the
            // expected bytes.
            var portalFiles = Path.Combine(System.AppContext.BaseDirectory, "files");

            Run("link " + PortalUrl + "files/horario.pdf");
            WaitForScreen("button: Descargar");
            Tap("button: Descargar");
            WaitForScreen("alert: Académica: Archivo descargado con éxito");
            Assert.Equal(File.ReadAllBytes(Path.Combine(portalFiles, "horario.pdf")), File.ReadAllBytes(Path.Combine(Data, "Download", "horario.pdf")));
            Tap("Ver archivo");
            // Viewing the file must print its full saved path, indented by two spaces.
            WaitForOutput("  " + Path.Combine(Data, "Download", "horario.pdf"));

            Run("link " + PortalUrl + "files/tareas.zip");
            WaitForScreen("web: " + PortalUrl + "files/tareas.zip");
            Tap("button: Descargar");
            WaitForScreen("alert: Académica");
            Assert.Equal(File.ReadAllBytes(Path.Combine(portalFiles, "tareas.zip")), File.ReadAllBytes(Path.Combine(Data, "Download", "tareas.zip")));
            // Ok must remove the alert from the screen.
            Tap("Ok");
            Assert.DoesNotContain("alert:", Run("screen"));
        }
    }
}
