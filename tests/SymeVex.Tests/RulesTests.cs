/*
 * Tests error handling in the app's shared services against the in-process portal from the "app"
 * collection fixture. The HTTP test points Constants.ApiUri at that portal, adds a one-hour token
 * for the admin user, and records alert titles and messages in a list instead of showing them. It
 * changes four process-wide statics and restores them in finally. The push test subscribes two
 * ActionTriggered handlers, and the first one always throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Portal;
using SymeVex.Models;
using SymeVex.Services.Shared;
using SymeVex.Views;
using Xamarin.Forms;
using Xunit;

namespace SymeVex.Tests
{
    // Error paths of the app's shared services: HttpService's answers to a failed request, and which push payloads reach the app.
    [Collection("app")]
    public class RulesTests
    {
        private readonly AppSession app;

        public RulesTests(AppSession app) => this.app = app;

        [Fact]
        public async Task HttpServiceAlertsRequestFailedOnAnErrorStatusAndSendsNothingWithoutAToken()
        {
            var alerts = new List<string>();
            // Saves the four statics the test overwrites so that finally can put back exactly
            // these values, even if an assertion throws.
            var (oldApi, oldToken, oldApp, oldAlert) = (Constants.ApiUri, Settings.AccessToken, Application.Current, StandInPlatform.Alert);
            try
            {
                Constants.ApiUri = app.Url + "/ResourceApi/";
                app.Data.AccessTokens["rules-token"] = ("user-admin", PortalData.Now().AddHours(1));
                // Creating an Application sets Application.Current, and the last assert checks
                // that a 404 leaves this page in place rather than swapping in LoginView.
                new Application().MainPage = new ContentPage { Title = "Quick View" };
                StandInPlatform.Alert = (page, title, message, accept, cancel) => { alerts.Add(title + ": " + message); return Task.FromResult(false); };
                var http = new HttpService();

                Settings.AccessToken = "";
                Assert.Null(await http.GetAsync<User>("api/user/getuserbyid/user-admin"));
                Assert.Empty(alerts);

                Settings.AccessToken = "rules-token";
                Assert.Equal("user-admin", (await http.GetAsync<User>("api/user/getuserbyid/user-admin")).Id);
                // An unknown id makes the portal answer 404, so GetAsync returns null and records
                // one alert whose message is the status reason.
                Assert.Null(await http.GetAsync<User>("api/user/getuserbyid/nobody"));
                Assert.Equal(new[] { "Request failed: Not Found" }, alerts);
                Assert.IsNotType<LoginView>(Application.Current.MainPage);
            }
            finally
            {
                // The token is stored in the portal data shared by the collection, so it is
                // removed here for the other tests.
                app.Data.AccessTokens.TryRemove("rules-token", out _);
                (Constants.ApiUri, Settings.AccessToken, Application.Current, StandInPlatform.Alert) = (oldApi, oldToken, oldApp, oldAlert);
            }
        }

        [Fact]
        public void PushActionsWithAnEquipmentIdAreDroppedAndAFailingHandlerDoesNotStopTheOthers()
        {
            var service = new PushNotificationActionService();
            var seen = new List<string>();
            service.ActionTriggered += (s, action) => throw new InvalidOperationException("first handler");
            service.ActionTriggered += (s, action) => seen.Add(action);

            // The first handler throws on every call, yet this call does not throw, so a JSON
            // payload carrying equipmentId reached no handler.
            service.TriggerAction("{\"equipmentId\":\"e-1\",\"message\":\"Bin 1B low\"}");
            Assert.Empty(seen);

            // Plain text reaches both handlers in order. The second handler still records it after
            // the first one throws, and that single failure comes back wrapped in an
            // AggregateException.
            var error = Assert.Throws<AggregateException>(() => service.TriggerAction("Bin 1B is below 25%"));
            Assert.Equal(new[] { "Bin 1B is below 25%" }, seen);
            Assert.Single(error.InnerExceptions);
        }
    }
}
