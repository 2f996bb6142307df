/*
 * Tests the main screen that a signed-in user with credit reaches: the drawer menu, the directory
 * search and its results list, and the contact page with its call, SMS, e-mail, website and map
 * intents. MainScreen gives a fresh user 30 days of credit before signing in, so the sign-in goes
 * past the payment screen. ContactPage then searches and taps the first result row. Do trims each
 * line's indent so expected text can be written flat. DoAt points MBD_SERVICE_URL elsewhere for a
 * single command, which makes the service unreachable or makes it answer 404.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using MbdService;
using Xunit;

namespace tests
{
    /// <summary>Jobs 5 to 7: the main screen, reached by a paid sign-in.</summary>
    public class MainScreenTests
    {
        /// <summary>The screen with each line's indent taken off.</summary>
        static string Do(Driver phone, string command) => string.Join("\n", phone.Do(command).Split('\n').Select(l => l.Trim()));

        /// <summary>Runs a command with MBD_SERVICE_URL set to url, then sets it back.</summary>
        static string DoAt(Driver phone, string url, string command)
        {
            // The current address is saved before it is replaced. Any {service} in url is filled
            // with it, so "{service}none/" becomes the service address followed by none/.
            var service = Environment.GetEnvironmentVariable("MBD_SERVICE_URL");
            Environment.SetEnvironmentVariable("MBD_SERVICE_URL", url.Replace("{service}", service));
            // The finally block restores the variable even when the command throws, so later
            // commands and tests reach the real service.
            try { return Do(phone, command); }
            finally { Environment.SetEnvironmentVariable("MBD_SERVICE_URL", service); }
        }

        /// <summary>
        /// A new user has no credit and would be sent to the payment options, so the credit end is
        /// set 30 days ahead before signing in.
        /// </summary>
        static Driver MainScreen()
        {
            var phone = AppTests.Phone(out _);
            var name = Service.NewUser();
            Users.SetCreditEnd(name, DateTime.UtcNow.AddDays(30));
            AppTests.SignIn(phone, name);
            return phone;
        }

        /// <summary>
        /// Taps row 0 of the results list to open that account's contact page; screen holds the
        /// trimmed contact page.
        /// </summary>
        static Driver ContactPage(string query, out string screen)
        {
            var phone = MainScreen();
            phone.Do("type txtSearch " + query);
            phone.Do("tap btnSearch");
            screen = Do(phone, "tap myRecycler 0");
            return phone;
        }

        [Fact]
        public void DrawerOpensSearchMyAccountAboutAndExit()
        {
            var phone = MainScreen();
            // My Account opens a screen titled Pending Approvals.
            Assert.StartsWith("== MainActivity: Pending Approvals", Do(phone, "menu nav_account"));
            // Search puts the search layout back inside content_frame.
            Assert.Contains("Directory Search\ndrawer_layout DrawerLayout\ntoolbar Toolbar\ncontent_frame ViewGroup\n- LinearLayout\ntxtSearch EditText", Do(phone, "menu nav_search"));
            // About leaves the app through a VIEW intent for the about address.
            Assert.EndsWith(">> sent to another app: android.intent.action.VIEW http://www.about.example\n", Do(phone, "menu nav_about"));
            Assert.StartsWith("(the app is closed)", Do(phone, "menu nav_exit"));
        }

        [Fact]
        public void SearchListsMatchesByRankWithThePremiumRowHighlightedAndSearchesAgainFromTheResults()
        {
            var phone = MainScreen();
            phone.Do("type txtSearch harare");
            // Matches come in rank order. Only the first row's sortLayout has the green
            // background, and each row shows its image, name and address.
            Assert.Contains("myRecycler RecyclerView\nsortLayout LinearLayout background=@color/telsaria_green\n"
                + "imageSearchResult ImageView image=http://img.example/motors.png\ntxtFullName TextView \"Harare Motor Spares\"\ntxtAddress TextView \"14 Speke Avenue, Harare\"\n"
                + "sortLayout LinearLayout\nimageSearchResult ImageView image=http://img.example/bakery.png\ntxtFullName TextView \"Harare Bakery\"\n", Do(phone, "tap btnSearch"));
            // Searching again from the results replaces the list, so dental leaves no Harare
            // entry.
            phone.Do("type txtSearchResult dental");
            var screen = Do(phone, "tap btnSearchResult");
            Assert.Contains("txtFullName TextView \"Bulawayo Dental Clinic\"", screen);
            Assert.DoesNotContain("Harare", screen);
            // An empty query lists nothing, so the recycler view is followed straight by the
            // navigation view.
            phone.Do("type txtSearchResult ");
            Assert.EndsWith("myRecycler RecyclerView\nnavigation_view NavigationView menu: nav_search \"Search\" | nav_account \"My Account\" | nav_about \"About\" | nav_exit \"Exit\"\n",
                Do(phone, "tap btnSearchResult"));
            // The service unreachable, then answering 404: an alert, and the progress dialog closed.
            phone.Do("type txtSearchResult harare");
            // Nothing listens on port 1 of loopback, so the connection is refused. The alert shows
            // the error text, and EndsWith proves that the progress dialog has closed.
            Assert.EndsWith("[dialog] Directory Search: Connection refused (127.0.0.1:1) [Ok]\n", DoAt(phone, "http://127.0.0.1:1/", "tap btnSearchResult"));
            // Dismisses the alert before the 404 case.
            phone.Do("tap Ok");
            Assert.EndsWith("[dialog] Directory Search: Error: Not Found [Ok]\n", DoAt(phone, "{service}none/", "tap btnSearchResult"));
        }

        [Fact]
        public void ContactPageShowsTheAccountAndSendsItsIntents()
        {
            // The dental account has two numbers and two e-mails, and each one is drawn as its own
            // row with its own buttons.
            var phone = ContactPage("dental", out var screen);
            Assert.Contains("imageContact ImageView image=http://img.example/dental.png\ntextContactName TextView \"Bulawayo Dental Clinic\"\n"
                + "textContactAddress TextView \"3 Fife Street, Bulawayo\"\ntextContactWebsite TextView \"www.bulawayodental.example\"\n"
                + "listContactNumbers ListView\n- LinearLayout\ntxtContactListNumber TextView \"0292 880 011\"\nbtnCall ImageButton\nbtnSms ImageButton\n"
                + "- LinearLayout\ntxtContactListNumber TextView \"0772 345 678\"\nbtnCall ImageButton\nbtnSms ImageButton\n"
                + "listContactEmails ListView\n- LinearLayout\ntxtContactListEmail TextView \"desk@bulawayodental.example\"\nbtnEmail ImageButton\n"
                + "- LinearLayout\ntxtContactListEmail TextView \"care@bulawayodental.example\"\nbtnEmail ImageButton\n", screen);
            // The index after a button name picks the row: btnCall 0 dials the first number, and
            // btnSms 1 texts the second one with an empty body.
            Assert.EndsWith("android.intent.action.DIAL tel:0292 880 011\n", Do(phone, "tap btnCall 0"));
            Assert.EndsWith("android.intent.action.SENDTO smsto:0772 345 678 sms_body=\n", Do(phone, "tap btnSms 1"));
            Assert.EndsWith("android.intent.action.SEND type=message/rfc822 android.intent.extra.EMAIL=care@bulawayodental.example\n", Do(phone, "tap btnEmail 1"));
            Assert.EndsWith("android.intent.action.VIEW http://www.bulawayodental.example\n", Do(phone, "tap textContactWebsite"));
            // The address becomes a geo query with 0,0 as coordinates.
            Assert.EndsWith("android.intent.action.VIEW geo:0,0?q=3 Fife Street, Bulawayo\n", Do(phone, "tap textContactAddress"));
        }

        [Fact]
        public void OneTapOnARowDrawnTwiceSendsOneIntentForItsEntry()
        {
            var phone = ContactPage("dental", out _);
            phone.Do("online");
            // Assert.Single fails if one tap sends more than one intent, and the expected value
            // checks that the intent carries the tapped row's entry: the second number, then the
            // first e-mail.
            var sent = Regex.Matches(Do(phone, "tap btnCall 1"), ">> sent.*");
            Assert.Equal(">> sent to another app: android.intent.action.DIAL tel:0772 345 678", Assert.Single(sent).Value);
            sent = Regex.Matches(Do(phone, "tap btnEmail 0"), ">> sent.*");
            Assert.Equal(">> sent to another app: android.intent.action.SEND type=message/rfc822 android.intent.extra.EMAIL=desk@bulawayodental.example", Assert.Single(sent).Value);
        }

        [Fact]
        public void WhitespaceEntriesAndAnEmptyWebsiteGiveNoRowsAndNoIntent()
        {
            // The mutare account has a single number row and an empty e-mail list, and tapping its
            // empty website sends no intent.
            var phone = ContactPage("mutare", out var screen);
            Assert.Contains("listContactNumbers ListView\n- LinearLayout\ntxtContactListNumber TextView \"0202 640 222\"\nbtnCall ImageButton\nbtnSms ImageButton\nlistContactEmails ListView\nnavigation_view", screen);
            Assert.DoesNotContain(">> sent", Do(phone, "tap textContactWebsite"));
        }
    }
}
