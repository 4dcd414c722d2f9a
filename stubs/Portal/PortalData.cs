// Stand-in for the SelveRen portal: its database (data.json held in memory) and its sign-in sessions.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Portal;

/// <summary>data.json as JSON nodes, plus what changes until restart. Lock <see cref="Sync"/> around any use.</summary>
public sealed class PortalData
{
    public readonly object Sync = new object();
    public JsonObject Root { get; private set; }
    /// <summary>Access tokens this process issued: token → user id and expiry (UTC).</summary>
    public readonly ConcurrentDictionary<string, (string UserId, DateTime Expires)> AccessTokens = new();
    /// <summary>Device installations (PUT api/MobilePushNotification/installations), by installationId.</summary>
    public readonly Dictionary<string, JsonObject> Installations = new();
    /// <summary>Every batch posted to api/reading/requestnewreadings, with the time it came.</summary>
    public readonly List<(DateTime ReceivedUtc, JsonArray Requests)> ReadingRequests = new();

    public static readonly JsonNodeOptions CaseInsensitive = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

    /// <summary>Reads data.json from the given path, else next to the assembly, else stubs/Portal/ above the current folder.</summary>
    public static PortalData Load(string path = null)
    {
        var candidates = new List<string>();
        if (!string.IsNullOrEmpty(path)) candidates.Add(path);
        candidates.Add(Path.Combine(AppContext.BaseDirectory, "data.json"));
        candidates.Add(Path.Combine(Path.GetDirectoryName(typeof(PortalData).Assembly.Location) ?? ".", "data.json"));
        for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
        {
            candidates.Add(Path.Combine(dir.FullName, "data.json"));
            candidates.Add(Path.Combine(dir.FullName, "stubs", "Portal", "data.json"));
        }
        var file = candidates.FirstOrDefault(File.Exists)
                   ?? throw new FileNotFoundException("Portal data.json not found", candidates[0]);
        var root = JsonNode.Parse(File.ReadAllText(file), CaseInsensitive,
            new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
        return new PortalData { Root = root };
    }

    public IEnumerable<JsonObject> List(string name) =>
        (Root[name] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

    public JsonObject Find(string list, string idName, string id) =>
        id == null ? null : List(list).FirstOrDefault(o => Str(o, idName) == id);

    public JsonObject User(string id) => Find("users", "id", id);
    public JsonObject Account(string id) => Find("accounts", "accountId", id);

    /// <summary>The user whose user name or email is given (case-insensitive) and whose password matches.</summary>
    public JsonObject CheckPassword(string userName, string password) =>
        List("users").FirstOrDefault(u =>
            (string.Equals(Str(u, "userName"), userName?.Trim(), StringComparison.OrdinalIgnoreCase) ||
             string.Equals(Str(u, "email"), userName?.Trim(), StringComparison.OrdinalIgnoreCase)) &&
            Str(u, "password") == password);

    /// <summary>The account and all accounts below it.</summary>
    public List<string> AccountAndDescendants(string accountId)
    {
        var result = new List<string>();
        var queue = new Queue<string>();
        if (Account(accountId) != null) queue.Enqueue(accountId);
        while (queue.Count > 0)
        {
            var id = queue.Dequeue();
            if (result.Contains(id)) continue;
            result.Add(id);
            foreach (var child in List("accounts").Where(a => Str(a, "parentId") == id))
                queue.Enqueue(Str(child, "accountId"));
        }
        return result;
    }

    /// <summary>The accounts an account id in a route stands for: 'All Accounts' is the user's account and the accounts below it.</summary>
    public List<string> Scope(string accountId, string userId)
    {
        if (string.Equals(accountId, "All Accounts", StringComparison.OrdinalIgnoreCase))
            return AccountAndDescendants(Str(User(userId), "accountId"));
        return new List<string> { accountId };
    }

    public static string Str(JsonNode node, string name)
    {
        var value = node is JsonObject o ? Prop(o, name) : null;
        return value is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : null;
    }

    public static double Num(JsonNode node, string name, double fallback = 0)
    {
        var value = node is JsonObject o ? Prop(o, name) : null;
        if (value is JsonValue v)
        {
            if (v.TryGetValue<double>(out var d)) return d;
            if (v.TryGetValue<string>(out var s) && double.TryParse(s, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
        }
        return fallback;
    }

    public static bool Bool(JsonNode node, string name) =>
        node is JsonObject o && Prop(o, name) is JsonValue v && v.TryGetValue<bool>(out var b) && b;

    /// <summary>A property by name, ignoring case (request bodies come PascalCase, data.json is camelCase).</summary>
    public static JsonNode Prop(JsonObject o, string name)
    {
        if (o == null) return null;
        foreach (var pair in o)
            if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase)) return pair.Value;
        return null;
    }

    public static string Iso(DateTime utc) => utc.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

    /// <summary>'now' for ages in hours: this moment, to the second.</summary>
    public static DateTime Now()
    {
        var n = DateTime.UtcNow;
        return new DateTime(n.Ticks - n.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
    }
}
