// Test helper: starts the portal stand-in in-process and runs the app as the host starts it (README), a script on its input.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Portal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SymeVex.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppSession> { }

    public sealed class AppSession : IAsyncLifetime
    {
        public WebApplication Portal { get; private set; }
        public string Url { get; private set; }
        public PortalData Data => Portal.Services.GetRequiredService<PortalData>();

        public async Task InitializeAsync()
        {
            Portal = PortalApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await Portal.StartAsync();
            Url = Portal.Urls.First();
        }

        public async Task DisposeAsync() => await Portal.StopAsync();

        /// <summary>Runs the host with the given commands; a line "!expire" makes the portal forget its tokens
        /// (as a restart does) before the next command is read. Returns all the screen printed.</summary>
        public string Run(string user, string password, params string[] commands)
        {
            var input = new ScriptReader(commands.Append("quit"), this);
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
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
            int at = output.LastIndexOf("> " + command, StringComparison.Ordinal);
            Assert.True(at >= 0, "command not run: " + command + "\n" + output);
            int end = output.IndexOf("\n> ", at + 2, StringComparison.Ordinal);
            return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
        }

        private sealed class ScriptReader : TextReader
        {
            private readonly Queue<string> lines;
            private readonly AppSession session;

            public ScriptReader(IEnumerable<string> lines, AppSession session)
            {
                this.lines = new Queue<string>(lines);
                this.session = session;
            }

            public override string ReadLine()
            {
                while (lines.Count > 0 && lines.Peek() == "!expire")
                {
                    lines.Dequeue();
                    session.Data.AccessTokens.Clear();
                }
                return lines.Count > 0 ? lines.Dequeue() : null;
            }
        }
    }
}
