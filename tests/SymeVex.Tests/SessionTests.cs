/*
 * Drives the app end to end with AppSession.Run, which takes a list of steps made of strings and
 * Action callbacks, and asserts on the screen text captured after chosen steps. The tests cover
 * logout, MainPage's periodic user check, push actions, resume, and an expired or unknown user.
 * Tests that change a user or read marks in the shared portal do so under app.Data.Sync and
 * restore the values in finally. RaiseUserCheckTimer fires a page's private timer by reflection
 * instead of waiting 300 s. PortalRequests records the paths the in-process portal receives while
 * a Listen scope is open.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Timers;
using Microsoft.AspNetCore.Http;
using Portal;
using SymeVex.Views;
using Xamarin.Forms;
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class SessionTests
    {
        private readonly AppSession app;

        public SessionTests(AppSession app) => this.app = app;

        [Fact]
        public void LogoutClearsTokensShowsSignInAndEndsThePortalSession()
        {
            var portal = new PortalRequests();
            MainPage mainPage = null;
            string output;
            // Listening only for the length of this run limits the recorded paths to this session.
            // The Action step grabs the MainPage before logout replaces it, so that page's timer
            // can still be fired afterwards.
            using (portal.Listen())
                output = app.Run("farmer", "farmer123", "tap Login", (Action)(() => mainPage = (MainPage)Application.Current.MainPage),
                    "tab Profile", "tap Log out", (Action)(() => RaiseUserCheckTimer(mainPage)), "show");

            Assert.Contains("=== Login ===\n[Login]", AppSession.After(output, "tap Log out"));
            Assert.Equal("", Settings.AccessToken);
            // Paths is checked after the using block has ended the subscriptions, and the queue
            // keeps whatever was already recorded.
            Assert.Contains("/authorizationserver/connect/endsession", portal.Paths);
            Assert.DoesNotContain("alert:", AppSession.After(output, "show"));   // the signed-out page's user check finds no user to check
        }

        [Fact]
        public void UserCheckLogsOutOnceWhenThePortalChangedTheUsersRolesAndAccounts()
        {
            JsonObject farmer;
            // This is a deep clone rather than a reference because the node is edited in place
            // below, and finally needs the original roles and accounts.
            lock (app.Data.Sync) farmer = (JsonObject)app.Data.User("user-farmer").DeepClone();
            try
            {
                DateTime checkedAt = DateTime.MinValue;
                string output = app.Run("farmer", "farmer123", "tap Login", (Action)(() =>
                {
                    lock (app.Data.Sync)
                    {
                        // Roles and assigned accounts both change at once, and the "(+1 more)"
                        // check below expects a single alert even though two fields changed.
                        app.Data.User("user-farmer")["roles"] = JsonNode.Parse("[{\"name\":\"Admin\",\"claims\":[\"VIEW VESSELS\"]}]");
                        app.Data.User("user-farmer")["assignedAccounts"] = "acct-north,acct-south";
                    }
                    // checkedAt lets the later sleep step wait until 16 s after the check. For
                    // example, if the sleep step starts 4.2 s after checkedAt, it sleeps 11.8 s.
                    // Math.Max keeps the wait at 0 if 16 s have already passed.
                    checkedAt = DateTime.UtcNow;
                    RaiseUserCheckTimer((MainPage)Application.Current.MainPage);
                }), "show", "alert OK", "tap Login",
                    // past the 15 s after which the alert logs out by itself
                    (Action)(() => Thread.Sleep(Math.Max(0, (int)(checkedAt.AddSeconds(16) - DateTime.UtcNow).TotalMilliseconds))), "# 16 s after the alert");

                string alert = AppSession.After(output, "show");
                Assert.Contains("alert: Notification: Your user profile has been updated, please log back in to continue.", alert);
                Assert.DoesNotContain("(+1 more)", alert);
                Assert.Contains("=== Login ===", AppSession.After(output, "alert OK"));
                Assert.Contains("=== Quick View ===", AppSession.After(output, "# 16 s after the alert"));   // signed in again, not logged out twice
            }
            finally
            {
                // Puts back the cloned originals in the live node under the same lock the app's
                // portal uses.
                lock (app.Data.Sync)
                {
                    app.Data.User("user-farmer")["roles"] = farmer["roles"].DeepClone();
                    app.Data.User("user-farmer")["assignedAccounts"] = farmer["assignedAccounts"].DeepClone();
                }
            }
        }

        [Fact]
        public void PushActionShowsTheTextAndRefreshesTheBadgeButEquipmentPayloadsAreIgnored()
        {
            // Takes a snapshot of the farmer's marks with their isRead values. It serves both as
            // the restore data and as the expected unread count on the bell.
            List<(JsonObject Mark, bool IsRead)> marks = FarmerReadMarks();
            try
            {
                // All marks are read first, so the bell starts at 0 and any later count can only
                // come from a refresh.
                SetFarmerReadMarks(true);
                // The SpinUntil step polls App.UserNotificationCount for up to 10000 ms. If it
                // times out it returns false, "show" still runs, and the badge assert fails
                // instead of the test hanging.
                string output = app.Run("farmer", "farmer123", "tap Login", "notify {\"equipmentId\":\"v-bin-1b\"}", "notify Bin 1B is low",
                    (Action)(() => SetFarmerReadMarks(false)), "alert OK",
                    (Action)(() => SpinWait.SpinUntil(() => App.UserNotificationCount == marks.Count, 10000)), "show");

                Assert.DoesNotContain("alert:", AppSession.After(output, "notify {\"equipmentId\":\"v-bin-1b\"}"));
                string alert = AppSession.After(output, "notify Bin 1B is low");
                // The marks become unread only in the Action after this step, so the bell still
                // shows 0 in this step's screen.
                Assert.Contains("[bell (0)]", alert);
                Assert.Contains("alert: Notification: Bin 1B is low [OK]", alert);
                // The refresh runs off the UI loop after the alert closes (App.ShowActionAlert's ContinueWith) and waits 500 ms
                // (QuickView.SetNotificationBadge): the screen is looked at again once it is done.
                Assert.Contains("[bell (" + marks.Count + ")]", AppSession.After(output, "show"));
            }
            finally
            {
                lock (app.Data.Sync) marks.ForEach(m => m.Mark["isRead"] = m.IsRead);
            }
        }

        [Fact]
        public void ResumeRefreshesTheBadge()
        {
            List<(JsonObject Mark, bool IsRead)> marks = FarmerReadMarks();
            try
            {
                SetFarmerReadMarks(true);
                // The marks turn unread between sleep and resume, so a higher count after resume
                // can only come from a refresh on resume.
                string output = app.Run("farmer", "farmer123", "tap Login", "sleep", (Action)(() => SetFarmerReadMarks(false)), "resume");

                Assert.Contains("[bell (0)]", AppSession.After(output, "sleep"));
                Assert.Contains("[bell (" + marks.Count + ")]", AppSession.After(output, "resume"));
            }
            finally
            {
                lock (app.Data.Sync) marks.ForEach(m => m.Mark["isRead"] = m.IsRead);
            }
        }

        [Fact]
        public void ExpiredSessionReturnsToSignInAndOtherFailuresShowRequestFailed()
        {
            MainPage mainPage = null;
            // The Action keeps the current MainPage so that its timer can be fired after resume
            // has left it.
            string expired = app.Run("farmer", "farmer123", "tap Login", (Action)(() =>
            {
                mainPage = (MainPage)Application.Current.MainPage;
                app.Data.AccessTokens.Clear();   // as a restart of the portal does
            }), "resume", (Action)(() => RaiseUserCheckTimer(mainPage)), "show");

            Assert.Contains("=== Login ===", AppSession.After(expired, "resume"));
            Assert.DoesNotContain("alert:", AppSession.After(expired, "show"));   // the user check of the page left finds no user to check

            try
            {
                // The portal no longer knows the user: 404 when resume reads it again.
                string output = app.Run("farmer", "farmer123", "tap Login", (Action)(() => { lock (app.Data.Sync) app.Data.User("user-farmer")["id"] = "user-farmer-gone"; }), "resume");

                // Renaming the user's id makes the portal answer 404 for the old id. Unlike the
                // cleared tokens, this keeps the user on Quick View and shows the generic failure
                // alert.
                string screen = AppSession.After(output, "resume");
                Assert.Contains("=== Quick View ===", screen);
                Assert.Contains("alert: Request failed: Not Found [OK]", screen);
            }
            finally
            {
                // The lookup uses the changed id. If no user has it, the pattern match fails and
                // nothing is written.
                lock (app.Data.Sync)
                    if (app.Data.Find("users", "id", "user-farmer-gone") is JsonObject user) user["id"] = "user-farmer";
            }
        }

        /// <summary>
        /// Each tuple holds the live JsonObject, so writing through Mark later edits the portal
        /// data itself.
        /// </summary>
        private List<(JsonObject Mark, bool IsRead)> FarmerReadMarks()
        {
            lock (app.Data.Sync)
                return app.Data.List("userNotifications").Where(m => PortalData.Str(m, "userId") == "user-farmer")
                    .Select(m => (m, PortalData.Bool(m, "isRead"))).ToList();
        }

        private void SetFarmerReadMarks(bool isRead)
        {
            // FarmerReadMarks takes Sync again on the same thread, and C# lock is reentrant, so
            // the nested lock does not deadlock.
            lock (app.Data.Sync) FarmerReadMarks().ForEach(m => m.Mark["isRead"] = isRead);
        }

        // What the 300 s timer of a MainPage does when it fires: its Elapsed handlers run on a pool thread.
        private static void RaiseUserCheckTimer(MainPage page)
        {
            // A page that is no longer shown still holds its timer, which is how the tests fire
            // the check of a page that has been left.
            var timer = (System.Timers.Timer)typeof(MainPage).GetField("_userCheckTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            // Reads the Timer's private delegate that holds the Elapsed subscribers, so invoking
            // it runs every handler without starting the timer.
            var elapsed = (ElapsedEventHandler)typeof(System.Timers.Timer).GetField("_onIntervalElapsed", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(timer);
            // Runs on a pool thread as the real timer would. Wait keeps the next script step from
            // starting until the handlers have returned.
            Task.Run(() => elapsed(timer, null)).Wait();
        }

        /// <summary>The paths of the requests the in-process portal receives while listening (ASP.NET Core's hosting events).</summary>
        private sealed class PortalRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            /// <summary>
            /// Holds the AllListeners subscription and one subscription per matching listener. Stop
            /// disposes all of them together.
            /// </summary>
            private readonly List<IDisposable> subscriptions = new List<IDisposable>();
            public readonly ConcurrentQueue<string> Paths = new ConcurrentQueue<string>();

            public IDisposable Listen()
            {
                // AllListeners calls OnNext for listeners that already exist and for later ones,
                // so the ASP.NET Core listener is caught either way.
                subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
                return new Stop(this);
            }

            public void OnNext(DiagnosticListener listener)
            {
                // Only the hosting listener is subscribed. The lock guards the list because OnNext
                // can run on another thread.
                if (listener.Name == "Microsoft.AspNetCore")
                    lock (subscriptions) subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                // A request's Start event carries its HttpContext. Only Path is kept, so query
                // strings never appear in Paths.
                if (e.Key == "Microsoft.AspNetCore.Hosting.HttpRequestIn.Start" && e.Value is HttpContext context)
                    Paths.Enqueue(context.Request.Path.Value);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }

            private sealed class Stop : IDisposable
            {
                private readonly PortalRequests requests;
                public Stop(PortalRequests requests) => this.requests = requests;
                public void Dispose()
                {
                    // Disposes under the same lock that OnNext uses when adding, so a subscription
                    // cannot be added during the loop.
                    lock (requests.subscriptions) requests.subscriptions.ForEach(s => s.Dispose());
                }
            }
        }
    }
}
