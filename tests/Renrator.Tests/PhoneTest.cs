using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renrator.Tests
{
    /// <summary>
    /// Drives the phone in-process with the commands a user types, against one portal on a free loopback port,
    /// with a new DEVICE_DATA for each test.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        static readonly StringBuilder output = new StringBuilder();
        protected static readonly string PortalUrl = StartPortal();
        protected readonly string Data = Directory.CreateTempSubdirectory("renrator-test").FullName;
        readonly int outputStart;

        protected PhoneTest()
        {
            lock (output)
                outputStart = output.Length;
        }

        static string StartPortal()
        {
            Console.SetOut(TextWriter.Synchronized(new StringWriter(output)));
            var portal = Portal.Program.Create("0");
            portal.StartAsync().GetAwaiter().GetResult();
            return portal.Urls.First() + "/schoolportal/";
        }

        /// <summary>What the phone and the portal printed since the test began.</summary>
        protected string Output
        {
            get
            {
                lock (output)
                    return output.ToString(outputStart, output.Length - outputStart);
            }
        }

        protected void Start()
        {
            Environment.SetEnvironmentVariable("DEVICE_DATA", Data);
            Environment.SetEnvironmentVariable("PORTAL_URL", PortalUrl);
            Phone.Program.Start();
        }

        protected void Restart()
        {
            Android.Phone.Shutdown();
            Start();
        }

        protected string Run(string command) => Phone.Program.Execute(command);

        /// <summary>Taps the numbered item of the screen that shows the text.</summary>
        protected void Tap(string text)
        {
            var number = Regex.Match(Run("screen"), @"\[(\d+)\] " + Regex.Escape(text)).Groups[1].Value;
            Assert.NotEqual("", number);
            Run("tap " + number);
        }

        /// <summary>Waits, within a bound, until the screen holds the text; returns the screen.</summary>
        protected string WaitForScreen(string text, int seconds = 15) => WaitFor(() => Run("screen"), text, seconds);

        protected string WaitForOutput(string text, int seconds = 15) => WaitFor(() => Output, text, seconds);

        protected static string WaitFor(Func<string> read, string text, int seconds = 15)
        {
            var watch = Stopwatch.StartNew();
            string seen;
            while (!(seen = read()).Contains(text))
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds))
                    throw new Xunit.Sdk.XunitException($"'{text}' did not show within {seconds} s in:\n{seen}\nprinted:\n" + output);
                Thread.Sleep(100);
            }
            return seen;
        }

        /// <summary>Closes the onboarding slides with the back button and types the account into the login page.</summary>
        protected void SignIn(string user = "ana", string password = "secreto")
        {
            WaitForScreen("modal: OnboardingPage");
            Run("back");
            WaitForScreen("[3] button: Iniciar sesión");
            Run("type 1 " + user);
            Run("type 2 " + password);
            Run("tap 3");
        }

        protected void SignedIn()
        {
            Start();
            SignIn();
            WaitForScreen("text: Bienvenido, ana");
        }

        public void Dispose() => Android.Phone.Shutdown();
    }
}
