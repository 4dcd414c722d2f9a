/*
 * Checks account switching on the Accounts tab for an admin and a super user. Each test runs one
 * scripted session and reads the screen printed after a given command. Picking an account changes
 * the Current Account line, and Set Default Account returns it to the user's default.
 */
using Xunit;

namespace SymeVex.Tests
{
    /// <summary>
    /// The "app" collection gives every class in it the same AppSession, with one portal started
    /// once, and the assembly attribute in AppSession makes the tests run one at a time.
    /// </summary>
    [Collection("app")]
    public class AccountTests
    {
        private readonly AppSession app;

        public AccountTests(AppSession app) => this.app = app;

        [Fact]
        public void AdminSelectsAnAccountAndSetsTheDefaultBack()
        {
            string output = app.Run("admin", "admin123", "tap Login", "tab Accounts", "tap Select Account", "pick North Farm", "tap Set Default Account");

            Assert.Contains("Current Account\nAll Accounts\n", AppSession.After(output, "tab Accounts"));
            // In the picker line, the starred item is the selected one, so the admin's list opens
            // on All Accounts, which comes before the three farms.
            Assert.Contains("picker #1 AccountPicker \"Account\" (open): *All Accounts* | Heartland Farms | North Farm | South Farm",
                AppSession.After(output, "tap Select Account"));
            Assert.Contains("Current Account\nNorth Farm\n", AppSession.After(output, "pick North Farm"));
            // Set Default Account goes back to Heartland Farms, not to the All Accounts view the
            // admin started on.
            Assert.Contains("Current Account\nHeartland Farms\n", AppSession.After(output, "tap Set Default Account"));
        }

        [Fact]
        public void SuperRoleChoosesFromEveryAccount()
        {
            string output = app.Run("super", "super123", "tap Login", "tab Accounts", "tap Select Account", "pick South Farm");

            // Unlike the admin, the super user starts on Heartland Farms, and the picker's first
            // entry is Heartland Farms rather than All Accounts.
            Assert.Contains("Current Account\nHeartland Farms\n", AppSession.After(output, "tab Accounts"));
            Assert.Contains("(open): *Heartland Farms* | North Farm | South Farm", AppSession.After(output, "tap Select Account"));
            Assert.Contains("Current Account\nSouth Farm\n", AppSession.After(output, "pick South Farm"));
        }
    }
}
