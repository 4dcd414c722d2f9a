/*
 * Checks the farmer's notification list and the bell's unread count against the portal's
 * userNotifications marks. The test sets the farmer's marks to unread before the run and puts back
 * the saved values afterwards. It also checks that Clear All writes isRead to the portal.
 */
using System.Text.Json.Nodes;
using Portal;
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class NotificationTests
    {
        private readonly AppSession app;

        public NotificationTests(AppSession app) => this.app = app;

        [Fact]
        public void ListShowsNotificationsSelectingUnreadAndClearAllMarkReadAndBellFollows()
        {
            // Each mark is paired with its starting isRead value, so the finally block can restore
            // exactly what it found.
            List<(JsonObject Mark, bool IsRead)> marks;
            lock (app.Data.Sync)
                marks = app.Data.List("userNotifications").Where(m => PortalData.Str(m, "userId") == "user-farmer")
                    .Select(m => (m, PortalData.Bool(m, "isRead"))).ToList();
            // This reads the live mark object inside the lock, so it sees what the app wrote
            // through the portal during the run.
            bool IsRead(string id) { lock (app.Data.Sync) return PortalData.Bool(marks.First(m => PortalData.Str(m.Mark, "notificationId") == id).Mark, "isRead"); }
            try
            {
                lock (app.Data.Sync) marks.ForEach(m => m.Mark["isRead"] = false);   // note-1 (newest) and note-2 unread
                // "select 1" opens the newest notification, which marks it read. Clear All asks
                // for confirmation, and "alert OK" accepts it.
                string output = app.Run("farmer", "farmer123", "tap Login", "tap bell", "select 1", "back", "show",
                    "tap bell", "tap Clear All", "alert OK", "back");

                Assert.Contains("[bell (2)]", AppSession.After(output, "tap Login"));
                string list = AppSession.After(output, "select 1");
                Assert.Contains("toolbar: [Clear All]", list);
                Assert.Contains("row #1*: Bin 1B is below its low level (22%).", list);
                // Only the selected row has been read, so the bell drops from 2 to 1 at "show".
                Assert.Contains("row #2 (bold): Bin 1A was filled.", list);                  // still unread
                Assert.Contains("[bell (1)]", AppSession.After(output, "show"));
                Assert.Contains("alert: Message: This action will mark all notifications as read. Do you want to proceed? [OK] [Cancel]",
                    AppSession.After(output, "tap Clear All"));
                // After searches with LastIndexOf, so this is the screen after the second "back",
                // the one that follows Clear All.
                string back = AppSession.After(output, "back");
                Assert.Contains("=== Quick View ===", back);
                // After Clear All the bell shows 0, and the portal now holds both marks as read.
                Assert.Contains("[bell (0)]", back);
                Assert.True(IsRead("note-1") && IsRead("note-2"));
            }
            finally
            {
                lock (app.Data.Sync) marks.ForEach(m => m.Mark["isRead"] = m.IsRead);
            }
        }
    }
}
