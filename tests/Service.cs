/*
 * Starts the web service inside this test process on first use and registers uniquely named users
 * through the app's own client. Parallel runs are turned off for the assembly because the tests
 * share the user counter and change the process-wide MBD_SERVICE_URL.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using sollelor.mobile.mbd;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>Hosts the service stand-in in this process once and points MBD_SERVICE_URL at it.</summary>
    public static class Service
    {
        static readonly Lazy<string> url = new Lazy<string>(() =>
        {
            // Port 0 lets the system choose a free port.
            var app = MbdService.Program.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            app.StartAsync().Wait();
            // The variable gets the bound address with a trailing slash; the value returned has
            // none.
            Environment.SetEnvironmentVariable("MBD_SERVICE_URL", app.Urls.First() + "/");
            return app.Urls.First();
        });
        static int users;

        /// <summary>Registers a new user through the client and returns its name; the password is "pw".</summary>
        public static string NewUser()
        {
            // Reading Value starts the service before the first registration.
            _ = url.Value;
            // The counter only grows, so names run user1, user2 and so on, and none repeats within
            // the process.
            var name = "user" + ++users;
            Assert.Equal("success", new MBDWebClient().RegisterAsync(new UserDTO { Username = name, Password = "pw" }, name + "@mail.example", "0771 000 000").Result);
            return name;
        }
    }

    public class ClientTests
    {
        [Fact]
        public async Task LoginWithWrongPasswordIsUnauthorized()
        {
            var name = Service.NewUser();
            var user = await new MBDWebClient().LoginAsync(new UserDTO { Username = name, Password = "wrong" });
            Assert.Equal("Error: Unauthorized", user.Payload);
        }

        [Fact]
        public async Task AccountSearchFiltersInSortOrderAndEmptyQueryListsNothing()
        {
            Service.NewUser();
            var client = new MBDWebClient();
            // The search ignores case and returns matches in the service's order.
            var found = await client.GetAccounts("HARARE");
            Assert.Equal(new[] { "Harare Motor Spares", "Harare Bakery" }, found.Select(a => a.DisplayName));
            Assert.Empty(await client.GetAccounts(""));
        }
    }
}
