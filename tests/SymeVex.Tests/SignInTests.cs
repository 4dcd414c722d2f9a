/*
 * Signs in as seeded users through AppSession and checks both the screen that follows and what the
 * portal recorded. The admin test first removes the admin's push installations, so the single
 * installation found afterwards comes from this sign-in. It also gives an account vendors for the
 * length of the run and removes them in finally. The other tests cover which users get the
 * Accounts tab, a retry after a wrong password, and an attempt while offline.
 */
using System.Text.Json.Nodes;
using Portal;
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class SignInTests
    {
        private readonly AppSession app;

        public SignInTests(AppSession app) => this.app = app;

        [Fact]
        public void AdminSignsInToQuickViewWithAccountsTab()
        {
            // Taken before sign-in, so the recorded lastMobileLoginDttm must be at or after it.
            DateTime start = PortalData.Now();
            // ToList collects the ids first, so Installations is not changed while it is being
            // enumerated.
            lock (app.Data.Sync)
                foreach (string id in app.Data.Installations.Where(i => i.Value["tags"].ToJsonString().Contains("userId:user-admin")).Select(i => i.Key).ToList())
                    app.Data.Installations.Remove(id);

            JsonObject account;
            // Keeps the live account node, so the vendors set in the Action and the Remove in
            // finally both act on the portal's data.
            lock (app.Data.Sync) account = app.Data.Account("acct-heartland");
            string screen;
            try
            {
                screen = AppSession.After(app.Run("admin", "admin123", (Action)(() =>
                {
                    // This Action runs before "tap Login", so the sign-in loads the account with
                    // these vendors.
                    lock (app.Data.Sync) account["vendors"] = JsonNode.Parse("[{\"vendorName\":\"Prairie Feed Mill\",\"vendorPhone\":\"515-555-0142\"}]");
                }), "tap Login"), "tap Login");
            }
            finally
            {
                lock (app.Data.Sync) account.Remove("vendors");
            }

            Assert.Contains("=== Quick View ===", screen);
            Assert.Contains("tabs: [QuickView] Profile Accounts", screen);
            Assert.Contains("Tank 1", screen);
            lock (app.Data.Sync)
            {
                JsonObject user = app.Data.User("user-admin");
                Assert.True(DateTime.Parse(PortalData.Str(user, "lastMobileLoginDttm")).ToUniversalTime() >= start);   // mobile login recorded
                Assert.Equal("Android", PortalData.Str(user, "mobilePlatform"));
                // Assert.Single fails if the sign-in registered no installation or more than one
                // for the admin.
                JsonObject installation = Assert.Single(app.Data.Installations.Values, i => i["tags"].ToJsonString().Contains("userId:user-admin"));
                Assert.Equal("fcm", PortalData.Str(installation, "platform"));
            }
        }

        [Fact]
        public void AccountsTabOnlyForAdminsOfParentAccountsAndSuperRoles()
        {
            // The trailing \n makes the farmer check fail if any tab follows Profile.
            Assert.Contains("tabs: [QuickView] Profile\n", AppSession.After(app.Run("farmer", "farmer123", "tap Login"), "tap Login"));
            Assert.Contains("tabs: [QuickView] Profile Accounts\n", AppSession.After(app.Run("super", "super123", "tap Login"), "tap Login"));
        }

        [Fact]
        public void WrongPasswordAsksAgain()
        {
            // There is only one "tap Login" step, and the text after it must hold the error, the
            // re-entered password masked, and Quick View.
            string screen = AppSession.After(app.Run("admin", "wrong", "tap Login", "admin", "admin123"), "tap Login");

            Assert.Contains("Sign-in: Invalid user name or password.", screen);
            Assert.Contains("Password: ********", screen);
            Assert.Contains("=== Quick View ===", screen);
        }

        [Fact]
        public void OfflineShowsConnectionFailedAndDoesNotSignIn()
        {
            string output = app.Run("admin", "admin123", "offline", "tap Login", "alert OK", "online");

            string screen = AppSession.After(output, "tap Login");
            Assert.Contains("alert: Connection failed: Please check your internet connection. [OK]", screen);
            // Checked over the whole output, so no sign-in page appears at any step of the offline
            // run.
            Assert.DoesNotContain("Sign-in page:", output);
            Assert.Contains("=== Login ===", AppSession.After(output, "alert OK"));
        }
    }
}
