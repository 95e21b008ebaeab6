using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The screens keep static state, so app sessions run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObnoRo.Tests
{
    /// <summary>
    /// Runs the app on the console device against the service stand-in, which starts once, on a
    /// free loopback port, for the whole test run.
    /// </summary>
    static class App
    {
        public static readonly string Url;

        static App()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // The thread must not read Url, which is set only when this constructor ends.
            new Thread(() => ObnoRo.Service.Program.Main(new[] { "--urls", url })) { IsBackground = true }.Start();
            using (var client = new HttpClient())
            {
                for (int i = 0; ; i++)
                {
                    try
                    {
                        client.GetStringAsync(url).Wait();
                        break;
                    }
                    catch (AggregateException) when (i < 200)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            Url = url;
            Environment.SetEnvironmentVariable("OBNORO_SERVICE_URL", url + "{0}/api/");
            Environment.SetEnvironmentVariable("OBNORO_CHECK_URL", url);
        }

        /// <summary>
        /// Runs one fresh app session on a new HOME (no saved logins) with the commands (strings or
        /// string arrays) and returns what it showed: [0] the first screen, then for each command
        /// "command", a line break and its screen or "! why".
        /// </summary>
        public static string[] Run(params object[] commands)
        {
            string home = Directory.CreateTempSubdirectory("obnoro-").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            var lines = commands.SelectMany(c => c as string[] ?? new[] { (string)c });
            var screen = new StringWriter();
            ObnoRo.Device.Host.Run(new StringReader(string.Join("\n", lines)), screen);
            Directory.Delete(home, true);
            string text = screen.ToString();
            Assert.DoesNotContain("[crash]", text);
            return Regex.Split(text, "^> ", RegexOptions.Multiline);
        }

        /// <summary>What the nth (from 1) of the commands equal to command showed.</summary>
        public static string At(string[] shown, string command, int nth = 1)
        {
            return shown.Skip(1).Where(c => c.Split('\n')[0] == command).ElementAt(nth - 1);
        }

        /// <summary>The commands that add a login on the logins list; with no password, "remember password" is off.</summary>
        public static string[] AddLogin(string title, string user, string password, string server = "demo")
        {
            return new[] { "tap fab", "type edittextlogintitle " + title, "type edittextloginserver " + server, "type edittextloginuserid " + user,
                password == null ? "check checkboxloginsaveloginnameandpassword off" : "type edittextloginpassword " + password,
                "tap buttonLgnListItmEdtDialog_btnAddLogin" };
        }

        /// <summary>Adds a login of the seed's user (password user + "123") and signs in with it.</summary>
        public static string[] SignIn(string user)
        {
            return AddLogin(user, user, user + "123").Append("item lstLogins 0").ToArray();
        }

        /// <summary>The date as the screens show it.</summary>
        public static string Shown(DateTime day)
        {
            return day.ToString("dd/MM/yyyy");
        }

        /// <summary>The device's command that picks the date in the open date picker.</summary>
        public static string Pick(DateTime day)
        {
            return "date " + day.ToString("yyyy-MM-dd");
        }

        /// <summary>Tomorrow, or the day after when tomorrow is a Sunday (no delivery).</summary>
        public static DateTime DeliveryDay()
        {
            var day = DateTime.Today.AddDays(1);
            return day.DayOfWeek == DayOfWeek.Sunday ? day.AddDays(1) : day;
        }
    }
}
