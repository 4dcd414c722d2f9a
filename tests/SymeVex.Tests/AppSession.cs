// Test helper: starts the portal stand-in in-process and runs the app as the host starts it (README), a script on its input.
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Portal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SymeVex.Tests
{
    /// <summary>
    /// One AppSession, and so one portal, serves every class in the collection. Parallel runs are
    /// off for the whole assembly because Run swaps the process-wide Console.In and Console.Out.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppSession> { }

    public sealed class AppSession : IAsyncLifetime
    {
        public WebApplication Portal { get; private set; }
        public string Url { get; private set; }
        public PortalData Data => Portal.Services.GetRequiredService<PortalData>();

        public async Task InitializeAsync()
        {
            // Port 0 lets the system pick a free port. The bound address is only known after
            // StartAsync, from Urls.
            Portal = PortalApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await Portal.StartAsync();
            Url = Portal.Urls.First();
        }

        public async Task DisposeAsync() => await Portal.StopAsync();

        /// <summary>Runs the host with the given steps: a string is a command; an Action runs in the test when the screen
        /// asks for the next command (the app idle), e.g. a change in the portal's data. Returns all the screen printed.</summary>
        public string Run(string user, string password, params object[] steps)
        {
            // "quit" closes the host after the last step. Once it is read, ReadLine gives null.
            var input = new StepReader(steps.Append("quit"));
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            // The finally puts the old reader and writer back even when Main throws, so later
            // tests and the runner keep their console.
            Console.SetIn(input);
            Console.SetOut(output);
            try
            {
                SymeVex.Host.Program.Main(new[] { Url, "--user", user, "--password", password });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }

        /// <summary>The last screen printed before the given marker command, e.g. Screen(output, "tap Login") → what tap Login led to.</summary>
        public static string After(string output, string command)
        {
            // LastIndexOf makes a repeated command (a second "tap bell" or "back") match its last
            // run.
            int at = output.LastIndexOf("> " + command, StringComparison.Ordinal);
            Assert.True(at >= 0, "command not run: " + command + "\n" + output);
            // The last command's screen runs to the end of the output.
            int end = output.IndexOf("\n> ", at + 2, StringComparison.Ordinal);
            return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
        }

        /// <summary>The points of a sensor's "Daily" chart: the local dates its readings fall on (the portal dates them now − ageHours),
        /// counted at the run's start and now, as a pattern that matches either (midnight may pass in between).</summary>
        public string ReadingDays(string sensorId, DateTime startUtc)
        {
            // PortalData must be locked around any use, because the portal's request handlers use
            // it at the same time.
            lock (Data.Sync)
            {
                JsonObject sensor = Api.FindSensor(Data, sensorId).Sensor;
                // The count is distinct local dates. At 10:00 local, readings aged 0, 20 and 30
                // hours fall on today, yesterday and yesterday, which gives 2. The result is a
                // regex group such as "(2|3)".
                int Days(DateTime nowUtc) => sensor["readings"].AsArray()
                    .Select(r => nowUtc.AddHours(-PortalData.Num(r, "ageHours")).ToLocalTime().Date).Distinct().Count();
                return $"({Days(startUtc)}|{Days(DateTime.UtcNow)})";
            }
        }

        private sealed class StepReader : TextReader
        {
            private readonly Queue<object> steps;

            public StepReader(IEnumerable<object> steps) => this.steps = new Queue<object>(steps);

            public override string ReadLine()
            {
                // Actions run only when the host asks for its next line, so the app is idle.
                // Several Actions in a row run in order. A step that is neither an Action nor a
                // string throws at the cast.
                while (steps.Count > 0 && steps.Peek() is Action action)
                {
                    steps.Dequeue();
                    action();
                }
                return steps.Count > 0 ? (string)steps.Dequeue() : null;
            }
        }
    }
}
