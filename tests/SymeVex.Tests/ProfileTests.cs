/*
 * Checks the Profile tab's display of user, roles, account and subscriptions for the admin. It
 * also edits the farmer's phone number through the Update form and checks that Cancel leaves
 * another edit unsaved. The portal's user record is compared after the run, and the phone number
 * is put back afterwards.
 */
using System.Text.Json.Nodes;
using Portal;
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class ProfileTests
    {
        private readonly AppSession app;

        public ProfileTests(AppSession app) => this.app = app;

        [Fact]
        public void ProfileShowsUserRolesAccountAndSubscriptions()
        {
            string screen = AppSession.After(app.Run("admin", "admin123", "tap Login", "tab Profile"), "tab Profile");

            Assert.Contains("Avery Hart\n[edit]", screen);
            // The permission names are joined with ", " into a single line under Permissions.
            Assert.Contains("Roles:\nAdmin\nPermissions:\nVIEW CHILD ACCOUNTS, VIEW VESSELS, EDIT VESSELS\nEmail:\navery@heartland.example", screen);
            Assert.Contains("Name:\nHeartland Farms\nAddress:\n100 Main Street, Ames, IA, 50010\nPOC:\nAvery Hart\nContact Email:\navery@heartland.example", screen);
            Assert.Contains("Subscriptions\nFeedView\nCut-Off Date:\n31 Dec 2099", screen);
        }

        [Fact]
        public void UpdatePutsTheUserAndProfileShowsItCancelCloses()
        {
            // The farmer's phone number is saved here so the finally block can restore it whatever
            // the assertions do.
            string phone;
            lock (app.Data.Sync) phone = PortalData.Str(app.Data.User("user-farmer"), "phoneNumber");
            try
            {
                // The number after "type" selects the input box. The second edit types "Changed"
                // into input 2 and then cancels.
                string output = app.Run("farmer", "farmer123", "tap Login", "tab Profile", "tap edit", "type 4 515-555-0177", "tap Update",
                    "tap edit", "type 2 Changed", "tap Cancel");

                string updated = AppSession.After(output, "tap Update");
                Assert.Contains("=== Profile ===", updated);
                Assert.Contains("Phone:\n515-555-0177\n", updated);
                string cancelled = AppSession.After(output, "tap Cancel");
                Assert.Contains("=== Profile ===", cancelled);
                // Cancel closes the form without saving, so the name still reads Frank Miller and
                // the portal's lastName is still Miller.
                Assert.Contains("Frank Miller\n", cancelled);
                lock (app.Data.Sync)
                {
                    Assert.Equal("515-555-0177", PortalData.Str(app.Data.User("user-farmer"), "phoneNumber"));
                    Assert.Equal("Miller", PortalData.Str(app.Data.User("user-farmer"), "lastName"));
                }
            }
            finally
            {
                // Only the phone number needs restoring, because the cancelled edit never reached
                // the portal.
                lock (app.Data.Sync) app.Data.User("user-farmer")["phoneNumber"] = phone;
            }
        }
    }
}
