/*
 * Drives the app end to end through the phone Driver's text commands, each of which returns the
 * rendered screen as text for the tests to match. Phone registers a fresh user, which also starts
 * the in-process service on first use, then builds a Driver over the app assembly and starts it.
 * SignIn fills the two login fields and taps the sign-in button. The tests cover the offline
 * alert, sign-up, sign-in routing by password and credit end, and the payment page whose bridge
 * object leads on to the main screen.
 */
using System;
using System.Linq;
using Android.App;
using Android.Webkit;
using MbdService;
using sollelor.mobile.mbd.Droid;
using Xunit;

namespace tests
{
    /// <summary>Jobs 1 to 4: the app run on the platform stand-in through the phone's driver, against the service stand-in.</summary>
    public class AppTests
    {
        /// <summary>
        /// Service.NewUser runs first so the service is up and MBD_SERVICE_URL is set before the
        /// Driver exists. The user it makes is not returned here, and screen receives the launcher
        /// screen that Start renders.
        /// </summary>
        internal static Driver Phone(out string screen)
        {
            Service.NewUser();
            var phone = new Driver(typeof(Login).Assembly);
            screen = phone.Start();
            return phone;
        }

        /// <summary>
        /// Returns the screen after the tap, so callers can assert on either the dialog or the next
        /// activity. The password defaults to "pw", the one Service.NewUser registers.
        /// </summary>
        internal static string SignIn(Driver phone, string name, string password = "pw")
        {
            phone.Do("type txtUsername " + name);
            phone.Do("type txtPassword " + password);
            return phone.Do("tap btnSignin");
        }

        [Fact]
        public void StartOpensLoginAndOfflineShowsTheNoNetworkAlert()
        {
            var phone = Phone(out var screen);
            Assert.StartsWith("== Login: The Mobile Directory", screen);
            // With the phone offline, the sign-in shows the no-network alert and never reaches the
            // Authenticating progress dialog.
            phone.Do("offline");
            screen = SignIn(phone, "user1");
            Assert.Contains("There is no network connection", screen);
            Assert.DoesNotContain("Authenticating", screen);
            // Dismisses the alert so the sign-up button on the login screen can be tapped.
            phone.Do("tap Ok");
            screen = phone.Do("tap btnSignUp");
            Assert.StartsWith("== Register", screen);
            // The phone is still offline, so the register screen shows the same alert as soon as
            // it opens.
            Assert.Contains("There is no network connection", screen);
        }

        [Fact]
        public void SignUpSignsInAndOffersThePaymentOptions()
        {
            var phone = Phone(out _);
            phone.Do("tap btnSignUp");
            // A '/' or '?' in a field must not change the request's path.
            foreach (var field in new[] { "txtRegUsername carol", "txtRegEmail carol@mail.example", "txtRegPhone 0771 111 222", "txtRegPassword p/w?", "txtRegConfirmPassword p/w?" })
                phone.Do("type " + field);
            // Registering signs the new user in, and without credit the payment screen follows.
            // Its spinner lists Monthly first, marked with the star, then Yearly, and has no
            // Weekly option.
            var screen = phone.Do("tap btnReg");
            Assert.Contains("spnOptions Spinner [*Monthly (30days) ", screen);
            Assert.Contains("| Yearly (365days) ", screen);
            Assert.DoesNotContain("Weekly", screen);
        }

        [Fact]
        public void SignUpWithATakenNameOrAnEmptyFieldShowsTheServiceMessage()
        {
            var phone = Phone(out _);
            phone.Do("tap btnSignUp");
            phone.Do("type txtRegUsername user1");
            // Only the name is filled in, so the dialog carries the message about the missing
            // e-mail.
            Assert.Contains("[dialog] The Mobile Directory | Login: Please enter your e-mail. [Ok]", phone.Do("tap btnReg"));
            phone.Do("tap Ok");
            foreach (var field in new[] { "txtRegEmail a@mail.example", "txtRegPhone 0771", "txtRegPassword pw" })
                phone.Do("type " + field);
            // The counter starts at user1 and Phone has already registered at least one user, so
            // with every field filled this name is still refused as taken.
            Assert.Contains("The user name user1 is already taken.", phone.Do("tap btnReg"));
        }

        [Fact]
        public void SignInRoutesByPasswordAndCredit()
        {
            var phone = Phone(out _);
            // A separate user is needed because Phone does not return the one it makes.
            var name = Service.NewUser();
            Assert.Contains("[dialog] The Mobile Directory: Error: Unauthorized [Ok]", SignIn(phone, name, "wrong"));
            phone.Do("tap Ok");
            // A new user has no credit, so a correct sign-in lands on the payment options; back
            // then returns to the login screen.
            Assert.Contains("spnOptions Spinner", SignIn(phone, name));
            phone.Do("back");
            // A credit end in the past gives the expiry dialog, and its BUY MORE CREDIT button
            // opens the same payment screen.
            Users.SetCreditEnd(name, DateTime.UtcNow.AddDays(-1));
            Assert.Contains("[dialog] The Mobile Directory: Your credit has expired [BUY MORE CREDIT] [CANCEL]", SignIn(phone, name));
            Assert.Contains("spnOptions Spinner", phone.Do("tap BUY MORE CREDIT"));
            phone.Do("back");
            Users.SetCreditEnd(name, DateTime.UtcNow.AddDays(30));
            // Sign-up trims the name and password, so sign-in must too.
            Assert.StartsWith("== MainActivity: Directory Search", SignIn(phone, " " + name + " ", "pw "));
            // A service address that answers 404 with a body that is no user.
            var url = Environment.GetEnvironmentVariable("MBD_SERVICE_URL");
            // Appending none/ makes the service answer 404. The new Driver is created and started
            // while the variable holds that address, and its later sign-in still gets 404 after
            // the variable is restored.
            Environment.SetEnvironmentVariable("MBD_SERVICE_URL", url + "none/");
            phone = new Driver(typeof(Login).Assembly);
            phone.Start();
            Environment.SetEnvironmentVariable("MBD_SERVICE_URL", url);
            // EndsWith checks that the error dialog is the last thing on the screen.
            Assert.EndsWith("[dialog] The Mobile Directory: Error: Not Found [Ok]\n", SignIn(phone, name));
        }

        [Fact]
        public void SubscribeOpensThePaymentPageWhoseBridgeOpensTheMainScreen()
        {
            var phone = Phone(out _);
            var name = Service.NewUser();
            SignIn(phone, name);
            phone.Do("pick spnOptions 1");
            var screen = phone.Do("tap btnSubscribe");
            // Index 1 picks Yearly. The page address carries the signed-in user's ID, the amount
            // and the option code, and the WebView exposes the bridge under the name
            // AndroidFunction.
            Assert.Contains("WebView url=https://portal.example/Home/Confirmation/" + MainActivity.User.ID + "?amt=99.00&opt=opt-year interfaces=AndroidFunction", screen);
            var bridge = phone.Views.OfType<WebView>().Single().Interfaces["AndroidFunction"];
            // ViewPolicy is invoked through reflection inside Do, so the screen it returns is the
            // one the bridge call leads to.
            Assert.StartsWith("== MainActivity: Directory Search", phone.Do(() => bridge.GetType().GetMethod("ViewPolicy").Invoke(bridge, null)));
        }
    }
}
