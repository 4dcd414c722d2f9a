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
            string screen = AppSession.After(app.Run("admin", "admin123", "tap Login"), "tap Login");

            Assert.Contains("=== Quick View ===", screen);
            Assert.Contains("tabs: [QuickView] Profile Accounts", screen);
            Assert.Contains("Tank 1", screen);
        }
    }
}
