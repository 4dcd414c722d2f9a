/*
 * Checks the Push Readings page opened from the toolbar's cloud-download button. Each test counts
 * the portal's reading-request batches before and after a run. Select All should produce exactly
 * one new batch with one request per sensor gateway, and Cancel should produce none.
 */
using System.Text.Json.Nodes;
using Portal;
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class PushReadingTests
    {
        private readonly AppSession app;

        public PushReadingTests(AppSession app) => this.app = app;

        /// <summary>
        /// Each count is the number of request batches the portal has received so far, read under
        /// its lock.
        /// </summary>
        private int Batches() { lock (app.Data.Sync) return app.Data.ReadingRequests.Count; }

        [Fact]
        public void SelectAllPushesOneRequestPerDigiAndRemoteItDistanceSensorAndTempCable()
        {
            int before = Batches();
            string output = app.Run("admin", "admin123", "tap Login", "tap cloud-download", "tap Select All", "tap Push Reading", "alert OK");

            // Select All lists the five vessels by name.
            Assert.Contains("selected: Bin 1A, Bin 1B, Bin 2, Grain Bin 1, Tank 1", AppSession.After(output, "tap Select All"));
            Assert.Contains("alert: Notification: New readings request sent.", AppSession.After(output, "tap Push Reading"));
            Assert.Contains("=== Quick View ===", AppSession.After(output, "alert OK"));
            // One push makes one batch, however many vessels are selected.
            Assert.Equal(before + 1, Batches());
            JsonArray batch;
            // [^1] is the newest batch. Each request is labelled by its gateway kind, depending on
            // whether it has DigiDeviceId, and the labels are compared after an ordinal sort, so
            // the order inside the batch is not checked.
            lock (app.Data.Sync) batch = app.Data.ReadingRequests[^1].Requests;
            // Bin 1A and Bin 2 on a Digi gateway, Bin 1B and Tank 1 on RemoteIt, Grain Bin 1's temperature cable; not Bin 2's probe.
            Assert.Equal(new[] { "Digi SR-1001", "Digi SR-1003", "RemoteIt SR-1002", "RemoteIt SR-3001", "RemoteIt TC-4001" },
                batch.OfType<JsonObject>().Select(r => PortalData.Str(r, "DigiDeviceId") != null ? "Digi " + PortalData.Str(r, "DigiSensorName")
                    : "RemoteIt " + PortalData.Str(r, "SensorName")).OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void PushReadingShowsOnlyOnceAVesselIsChosenAndCancelSendsNothing()
        {
            int before = Batches();
            string output = app.Run("farmer", "farmer123", "tap Login", "tap cloud-download", "pick 1 Bin 1B", "tap Cancel");

            // The Push Reading button stays hidden until at least one vessel is picked.
            Assert.DoesNotContain("[Push Reading]", AppSession.After(output, "tap cloud-download"));
            Assert.Contains("[Push Reading]", AppSession.After(output, "pick 1 Bin 1B"));
            Assert.Contains("=== Quick View ===", AppSession.After(output, "tap Cancel"));
            // The batch count is unchanged, so Cancel sent no request.
            Assert.Equal(before, Batches());
        }
    }
}
