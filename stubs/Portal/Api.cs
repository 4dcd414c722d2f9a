// Stand-in for the SelveRen portal: its REST API (/ResourceApi/api/…), answering from data.json held in memory.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Portal.PortalData;

namespace Portal;

/// <summary>
/// Every endpoint the app calls. Each needs an access token issued by <see cref="Auth"/> (401 otherwise).
/// Answers are built from data.json: ids become the objects they name (siteId → site, materialId → material, ownerId →
/// vesselOwner/siteOwner), readings get SentDttm = now − ageHours, and every list the app walks is [] rather than null.
/// Changes (user, mobile login, read marks, Quick View settings, installations, reading requests) last until restart.
/// </summary>
public static class Api
{
    const string Base = "/ResourceApi/api";

    public static void Map(WebApplication app, PortalData data)
    {
        // Everything under /ResourceApi needs a token this process issued.
        app.Use(async (ctx, next) =>
        {
            if (ctx.Request.Path.StartsWithSegments("/ResourceApi", StringComparison.OrdinalIgnoreCase))
            {
                var userId = Auth.UserOf(data, ctx.Request);
                if (userId == null)
                {
                    ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    ctx.Response.Headers.WWWAuthenticate = "Bearer";
                    return;
                }
                ctx.Items["userId"] = userId;
            }
            await next(ctx);
        });

        var api = app.MapGroup(Base);

        // #1-#3 users
        api.MapGet("/user/getuserbyid/{userId}", (string userId) =>
        {
            lock (data.Sync)
                return data.User(userId) is { } user ? Results.Json(UserJson(data, user)) : Results.NotFound();
        });

        api.MapPut("/user/updateuser", async (HttpContext ctx) =>
        {
            if (await Body(ctx.Request) is not JsonObject body) return Results.BadRequest();
            lock (data.Sync)
            {
                if (data.User(Str(body, "id")) is not { } user) return Results.NotFound();
                if (!CanEdit(data, Caller(ctx), user)) return Results.StatusCode(StatusCodes.Status403Forbidden);
                foreach (var field in new[] { "firstName", "lastName", "email", "phoneNumber" })
                    if (Prop(body, field) is JsonValue value) user[field] = value.DeepClone();
                return Results.Json(UserJson(data, user));
            }
        });

        api.MapPut("/user/UpdateMobileLogin/{userId}/{isIos}", async (HttpContext ctx, string userId, string isIos) =>
        {
            await Body(ctx.Request); // the app sends the user id again as a JSON string
            lock (data.Sync)
            {
                if (data.User(userId) is not { } user) return Results.NotFound();
                user["lastMobileLoginDttm"] = Iso(DateTime.UtcNow);
                user["mobilePlatform"] = string.Equals(isIos, "true", StringComparison.OrdinalIgnoreCase) ? "iOS" : "Android";
                return Results.Json(UserJson(data, user));
            }
        });

        // #4-#6 accounts
        api.MapGet("/account/getaccountbyid/{accountId}", (string accountId) =>
        {
            lock (data.Sync)
                return data.Account(accountId) is { } account ? Results.Json(AccountJson(data, account)) : Results.NotFound();
        });

        // The account itself and every account below it (the app adds "All Accounts" and posts these ids back).
        api.MapGet("/account/GetAllChildrenAccounts/{accountId}", (string accountId) =>
        {
            lock (data.Sync)
                return Results.Json(JsonList(data.AccountAndDescendants(accountId).Select(id => AccountJson(data, data.Account(id)))));
        });

        // Super roles see every account; anyone else their own account and the accounts below it.
        api.MapGet("/account/GetAccountsForDropdown", (HttpContext ctx) =>
        {
            lock (data.Sync)
            {
                var user = data.User(Caller(ctx));
                var ids = HasRole(user, "superadmin", "superviewer")
                    ? data.List("accounts").Select(a => Str(a, "accountId")).ToList()
                    : data.AccountAndDescendants(Str(user, "accountId"));
                return Results.Json(JsonList(ids.Select(id => AccountJson(data, data.Account(id)))));
            }
        });

        // #7-#12 materials, sites, vessels: by the posted account ids, or by the account in the route
        MapByAccount(api, data, "material", "GetMaterialsForParentAccount", "getmaterialsbyaccountid/{accountId}", "materials", MaterialJson);
        MapByAccount(api, data, "site", "GetAllSitesForParentAccount", "getsitesbyaccountid/{accountId}", "sites", SiteJson);
        MapByAccount(api, data, "vessel", "GetVesselsForParentAccount", "getvesselsbyaccountid/{accountId}/{userId}", "vessels", VesselJson);

        // #13-#15 readings, newest first
        api.MapGet("/vessel/GetVesselReadings/{sensorId}/{**from}", (string sensorId, string from) => Readings(data, sensorId, from));
        api.MapGet("/vessel/GetVesselTempCableReadings/{sensorId}/{**from}", (string sensorId, string from) => Readings(data, sensorId, from));
        api.MapGet("/vessel/GetSensorLatestReading/{sensorId}", (string sensorId) =>
        {
            lock (data.Sync)
            {
                var (vessel, sensor) = FindSensor(data, sensorId);
                if (sensor == null) return Results.Json(new JsonArray());
                var readings = ReadingsJson(data, vessel, sensor, null);
                var newest = readings.FirstOrDefault() is JsonObject r ? Str(r, "sentDttm") : null;
                return Results.Json(JsonList(readings.Where(x => Str(x, "sentDttm") == newest)));
            }
        });

        // #16 reading requests: kept, answered with what was asked
        api.MapPost("/reading/requestnewreadings", async (HttpContext ctx) =>
        {
            if (await Body(ctx.Request) is not JsonArray requests) return Results.BadRequest();
            lock (data.Sync) data.ReadingRequests.Add((DateTime.UtcNow, (JsonArray)requests.DeepClone()));
            return Results.Json(requests);
        });

        // #17-#20 notifications of a user, for an account ('All Accounts': the user's account and those below it)
        api.MapGet("/notification/GetAllUserNotificationsByUserId/{userId}/{accountId}", (string userId, string accountId) =>
        {
            lock (data.Sync)
                return Results.Json(JsonList(UserNotifications(data, userId, data.Scope(accountId, userId)).Select(un => UserNotificationJson(data, un))));
        });

        api.MapGet("/notification/GetUnreadNotificationCountByUserId/{userId}/{accountId}", (string userId, string accountId) =>
        {
            lock (data.Sync)
                return Results.Json(UserNotifications(data, userId, data.Scope(accountId, userId)).Count(un => !Bool(un, "isRead")));
        });

        api.MapPut("/notification/MarkAllNotificationsAsRead", async (HttpContext ctx) =>
        {
            var userId = await Body(ctx.Request) is JsonValue v && v.TryGetValue<string>(out var id) ? id : Caller(ctx);
            lock (data.Sync)
            {
                var all = UserNotifications(data, userId, null);
                foreach (var un in all) un["isRead"] = true;
                return Results.Json(JsonList(all.Select(un => UserNotificationJson(data, un))));
            }
        });

        api.MapPut("/notification/MarkNotificationsAsRead/{userId}", async (HttpContext ctx, string userId) =>
        {
            var ids = Strings(await Body(ctx.Request));
            lock (data.Sync)
            {
                var marked = UserNotifications(data, userId, null).Where(un => ids.Contains(Str(un, "notificationId"))).ToList();
                foreach (var un in marked) un["isRead"] = true;
                return Results.Json(JsonList(marked.Select(un => UserNotificationJson(data, un))));
            }
        });

        // #21-#22 Quick View card settings, one per user and group
        api.MapGet("/QuickView/GetQuickViewSettingsByUserId/{userId}", (string userId) =>
        {
            lock (data.Sync)
                return Results.Json(JsonList(data.List("quickViewSettings").Where(s => Str(s, "userId") == userId).Select(s => s.DeepClone())));
        });

        api.MapPost("/QuickView/SaveQuickViewSetting", async (HttpContext ctx) =>
        {
            if (await Body(ctx.Request) is not JsonObject body) return Results.BadRequest();
            var setting = CamelCase(body);
            if (Str(setting, "userId") == null) setting["userId"] = Caller(ctx);
            lock (data.Sync)
            {
                var list = data.Root["quickViewSettings"] as JsonArray;
                if (list == null) data.Root["quickViewSettings"] = list = new JsonArray();
                var old = list.OfType<JsonObject>().FirstOrDefault(s =>
                    Str(s, "userId") == Str(setting, "userId") && Str(s, "groupId") == Str(setting, "groupId"));
                if (old != null) list.Remove(old);
                list.Add(setting);
                return Results.Json(setting.DeepClone());
            }
        });

        // #23-#24 push installations (camelCase body)
        api.MapPut("/MobilePushNotification/installations", async (HttpContext ctx) =>
        {
            if (await Body(ctx.Request) is not JsonObject body || Str(body, "installationId") is not { Length: > 0 } id)
                return Results.BadRequest();
            var installation = CamelCase(body);
            lock (data.Sync) data.Installations[id] = installation;
            return Results.Json(installation.DeepClone());
        });

        api.MapDelete("/MobilePushNotification/installations/{deviceId}", (string deviceId) =>
        {
            lock (data.Sync) data.Installations.Remove(deviceId);
            return Results.Ok();
        });
    }

    static void MapByAccount(RouteGroupBuilder api, PortalData data, string area, string parentRoute, string accountRoute,
        string list, Func<PortalData, JsonObject, JsonObject> shape)
    {
        api.MapPost($"/{area}/{parentRoute}", async (HttpContext ctx) =>
        {
            var ids = Strings(await Body(ctx.Request));
            lock (data.Sync)
                return Results.Json(JsonList(data.List(list).Where(o => ids.Contains(Str(o, "accountId"))).Select(o => shape(data, o))));
        });
        api.MapGet($"/{area}/{accountRoute}", (HttpContext ctx, string accountId) =>
        {
            var userId = ctx.Request.RouteValues["userId"] as string ?? Caller(ctx);
            lock (data.Sync)
            {
                var scope = data.Scope(accountId, data.User(userId) != null ? userId : Caller(ctx));
                return Results.Json(JsonList(data.List(list).Where(o => scope.Contains(Str(o, "accountId"))).Select(o => shape(data, o))));
            }
        });
    }

    static IResult Readings(PortalData data, string sensorId, string from)
    {
        var since = ParseFrom(from);
        lock (data.Sync)
        {
            var (vessel, sensor) = FindSensor(data, sensorId);
            return Results.Json(sensor == null ? new JsonArray() : JsonList(ReadingsJson(data, vessel, sensor, since)));
        }
    }

    /// <summary>The date in a readings route: ISO-8601 ('o', with offset) or the app's "yyy-MM-ddTHH:mm:ss.fff" (UTC); null (all) if neither.</summary>
    public static DateTime? ParseFrom(string from)
    {
        if (string.IsNullOrWhiteSpace(from)) return null;
        from = from.Trim();
        foreach (var text in new[] { from, from.Replace(' ', '+') }) // also a '+' offset that was decoded as a space
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d))
                return d.UtcDateTime;
        var m = System.Text.RegularExpressions.Regex.Match(from, @"^(\d{4})-(\d{2})-(\d{2})T(\d{2}):(\d{2})(?::(\d{2}))?");
        if (m.Success && DateTime.TryParseExact(m.Value.Length >= 19 ? m.Value[..19] : m.Value + ":00", "yyyy-MM-ddTHH:mm:ss",
                CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var t))
            return t;
        return null;
    }

    // ---- shapes of the answers ----

    static JsonObject UserJson(PortalData data, JsonObject user)
    {
        var o = (JsonObject)user.DeepClone();
        o.Remove("password");
        o["fullName"] = FullName(user);
        o["account"] = data.Account(Str(user, "accountId")) is { } account ? AccountJson(data, account) : null;
        if (o["roles"] is not JsonArray roles) o["roles"] = roles = new JsonArray();
        foreach (var role in roles.OfType<JsonObject>())
            if (role["claims"] is not JsonArray) role["claims"] = new JsonArray();
        return o;
    }

    /// <summary>A user inside another answer (account users, site and vessel owners): no account, no roles.</summary>
    static JsonObject UserBrief(JsonObject user) => user == null ? null : new JsonObject
    {
        ["id"] = Str(user, "id"), ["userName"] = Str(user, "userName"), ["email"] = Str(user, "email"),
        ["firstName"] = Str(user, "firstName"), ["lastName"] = Str(user, "lastName"), ["fullName"] = FullName(user),
        ["phoneNumber"] = Str(user, "phoneNumber"), ["pointOfContact"] = Bool(user, "pointOfContact"),
    };

    static JsonObject AccountJson(PortalData data, JsonObject account)
    {
        var o = (JsonObject)account.DeepClone();
        var id = Str(account, "accountId");
        o["children"] = JsonList(data.List("accounts").Where(a => Str(a, "parentId") == id).Select(a => AccountJson(data, a)));
        if (o["subscriptions"] is not JsonArray) o["subscriptions"] = new JsonArray();
        o["users"] = JsonList(data.List("users").Where(u => Str(u, "accountId") == id).Select(UserBrief));
        return o;
    }

    static JsonObject MaterialJson(PortalData data, JsonObject material) => (JsonObject)material.DeepClone();

    static JsonObject SiteJson(PortalData data, JsonObject site)
    {
        var o = (JsonObject)site.DeepClone();
        o["siteOwner"] = UserBrief(data.User(Str(site, "ownerId")));
        o["account"] = data.Account(Str(site, "accountId")) is { } a
            ? new JsonObject { ["accountId"] = Str(a, "accountId"), ["accountName"] = Str(a, "accountName") } : null;
        if (o["gateways"] is not JsonArray) o["gateways"] = new JsonArray();
        return o;
    }

    static JsonObject VesselJson(PortalData data, JsonObject vessel)
    {
        var o = (JsonObject)vessel.DeepClone();
        o["site"] = data.Find("sites", "siteId", Str(vessel, "siteId")) is { } site ? SiteJson(data, site) : null;
        o["material"] = data.Find("materials", "materialId", Str(vessel, "materialId"))?.DeepClone();
        o["vesselOwner"] = UserBrief(data.User(Str(vessel, "ownerId")));
        foreach (var list in new[] { "barnVessels", "feedgroups", "vesselTrucks", "adfis" })
            if (o[list] is not JsonArray) o[list] = new JsonArray();
        o["sensors"] = JsonList((vessel["sensors"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(s => SensorJson(data, vessel, s)));
        return o;
    }

    static JsonObject SensorJson(PortalData data, JsonObject vessel, JsonObject sensor)
    {
        var o = (JsonObject)sensor.DeepClone();
        o.Remove("readingDefaults");
        o["readings"] = JsonList(ReadingsJson(data, vessel, sensor, null));
        if (o["nodes"] is not JsonArray) o["nodes"] = new JsonArray();
        return o;
    }

    /// <summary>A sensor's readings since a time (UTC), newest first: its readingDefaults, then the reading's own fields,
    /// SentDttm = now − ageHours, Node resolved from the sensor's nodes. Value, when data.json leaves it out, is the volume
    /// on a tank, the temperature on a temperature probe, else the distance; a tank's Volume and a cable's Temp default to Value.</summary>
    static List<JsonObject> ReadingsJson(PortalData data, JsonObject vessel, JsonObject sensor, DateTime? since)
    {
        var now = Now();
        var isTank = (Str(vessel, "vesselType") ?? "").Contains("Tank");
        var isProbe = Str(sensor["sensorType"], "type") == "Temperature Probe";
        var isCable = Str(sensor["sensorType"], "type") == "Temperature Cable";
        var nodes = (sensor["nodes"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
        var result = new List<(DateTime At, JsonObject Reading)>();
        var index = 0;
        foreach (var raw in (sensor["readings"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
        {
            index++;
            var at = now.AddHours(-Num(raw, "ageHours"));
            if (since != null && at < since) continue;
            var r = new JsonObject { ["readingId"] = $"{Str(sensor, "sensorId")}-{index}", ["sentDttm"] = Iso(at) };
            foreach (var source in new[] { sensor["readingDefaults"] as JsonObject, raw })
                foreach (var (key, value) in source ?? new JsonObject())
                    if (key != "ageHours") r[key] = value?.DeepClone();
            if (Str(r, "node") is { } nodeId && r["node"] is JsonValue)
                r["node"] = nodes.FirstOrDefault(n => Str(n, "nodeId") == nodeId)?.DeepClone() ?? new JsonObject { ["nodeId"] = nodeId };
            if (isTank && r["volume"] == null && Str(r, "value") != null) r["volume"] = Num(r, "value");
            if (isCable && r["temp"] == null && Str(r, "value") != null) r["temp"] = Num(r, "value");
            if (r["value"] == null)
                r["value"] = Num(r, isTank ? "volume" : isProbe ? "temp" : "distance").ToString(CultureInfo.InvariantCulture);
            result.Add((at, r));
        }
        var list = result.OrderByDescending(x => x.At).Select(x => x.Reading).ToList();
        // Each reading's ConsumedMass, which the app sums for "All Readings": the mass eaten since the reading before (a refill counts as none).
        for (var i = 0; i + 1 < list.Count; i++)
            if (list[i]["consumedMass"] == null && list[i]["mass"] != null)
                list[i]["consumedMass"] = Math.Max(0, Num(list[i + 1], "mass") - Num(list[i], "mass"));
        return list;
    }

    static List<JsonObject> UserNotifications(PortalData data, string userId, List<string> accountIds) =>
        data.List("userNotifications")
            .Where(un => Str(un, "userId") == userId)
            .Where(un => accountIds == null || accountIds.Contains(Str(data.Find("notifications", "notificationId", Str(un, "notificationId")), "accountId")))
            .OrderBy(un => Num(data.Find("notifications", "notificationId", Str(un, "notificationId")), "ageHours"))
            .ToList();

    static JsonObject UserNotificationJson(PortalData data, JsonObject un)
    {
        var o = (JsonObject)un.DeepClone();
        if (data.Find("notifications", "notificationId", Str(un, "notificationId")) is { } n)
        {
            var notification = (JsonObject)n.DeepClone();
            notification.Remove("ageHours");
            notification["createdDttm"] = Iso(Now().AddHours(-Num(n, "ageHours")));
            o["notification"] = notification;
        }
        return o;
    }

    // ---- helpers ----

    public static (JsonObject Vessel, JsonObject Sensor) FindSensor(PortalData data, string sensorId)
    {
        foreach (var vessel in data.List("vessels"))
            foreach (var sensor in (vessel["sensors"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                if (Str(sensor, "sensorId") == sensorId) return (vessel, sensor);
        return (null, null);
    }

    static string Caller(HttpContext ctx) => ctx.Items["userId"] as string;

    static bool HasRole(JsonObject user, params string[] names) =>
        (user?["roles"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .Any(r => names.Contains((Str(r, "name") ?? "").ToLowerInvariant()));

    /// <summary>Users edit their own profile; admins those of their accounts; super admins anyone's.</summary>
    static bool CanEdit(PortalData data, string callerId, JsonObject user)
    {
        var caller = data.User(callerId);
        if (caller == null) return false;
        if (callerId == Str(user, "id") || HasRole(caller, "superadmin")) return true;
        return HasRole(caller, "admin") && data.AccountAndDescendants(Str(caller, "accountId")).Contains(Str(user, "accountId"));
    }

    static string FullName(JsonObject user) => $"{Str(user, "firstName")} {Str(user, "lastName")}".Trim();

    static JsonArray JsonList(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());

    static List<string> Strings(JsonNode node) =>
        (node as JsonArray ?? new JsonArray()).Select(n => n is JsonValue v && v.TryGetValue<string>(out var s) ? s : n?.ToJsonString()).ToList();

    /// <summary>A request body's top-level names in camelCase (the app posts PascalCase), values as they came.</summary>
    static JsonObject CamelCase(JsonObject body)
    {
        var o = new JsonObject();
        foreach (var (key, value) in body)
            o[key.Length > 0 ? char.ToLowerInvariant(key[0]) + key[1..] : key] = value?.DeepClone();
        return o;
    }

    static async Task<JsonNode> Body(HttpRequest req)
    {
        try { return await JsonNode.ParseAsync(req.Body, CaseInsensitive); }
        catch (JsonException) { return null; }
    }
}
