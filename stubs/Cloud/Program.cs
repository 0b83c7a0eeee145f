// Plain stand-in for the cloud server and its sign-in, which the agent reaches through
// EvvitorCloudClient (004) and ClientCredentialsAuthentication (001). It is not the real service:
// it listens on 127.0.0.1, hands tokens to the one client id and secret it is started with, keeps
// what the agent saves in memory as plain JSON, and answers the pulls from what it holds, starting
// from a small state of its own. For tests: GET /_state returns everything it holds (with a count
// of calls per route); POST /_state replaces the top-level parts of the state given in its body.
// Usage: Cloud <port> <clientId> <clientSecret> [tokenLifetimeSeconds, default 3600]
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

if (args.Length < 3)
{
    Console.Error.WriteLine("usage: Cloud <port> <clientId> <clientSecret> [tokenLifetimeSeconds]");
    return 2;
}
int port = int.Parse(args[0], CultureInfo.InvariantCulture);
string clientId = args[1], clientSecret = args[2];
int tokenLifetime = args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : 3600;
const string loginPath = "/api/login/single-step-default-scope";

// Everything held is reached under lock (state); the tokens under lock (tokens).
JsonObject state = InitialState(DateTime.Now);
var tokens = new Dictionary<string, DateTime>();
var jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

// Every api/ call is counted by path; every one but the sign-in needs a bearer token handed out
// here that has not expired, otherwise it gets 401.
app.Use(async (context, next) =>
{
    string path = context.Request.Path.Value ?? "";
    if (path.StartsWith("/api/"))
    {
        lock (state)
        {
            var requests = state["Requests"]!.AsObject();
            requests[path] = (requests[path]?.GetValue<int>() ?? 0) + 1;
        }
        if (path != loginPath)
        {
            string authorization = context.Request.Headers.Authorization.ToString();
            bool valid;
            lock (tokens)
                valid = authorization.StartsWith("Bearer ") && tokens.TryGetValue(authorization["Bearer ".Length..], out DateTime expires) && expires > DateTime.Now;
            if (!valid)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
        }
    }
    await next();
});

// Client credentials sign-in. A refusal carries an "error" named as an AuthenticationResult member,
// since the client parses every reply body and reads that name.
app.MapPost(loginPath, async (HttpRequest request) =>
{
    var body = await ReadBody(request) as JsonObject;
    string? error = Text(body?["LoginGrantType"]) != "client_credentials" ? "invalid_grant"
        : Text(body?["ClientId"]) != clientId || Text(body?["ClientSecret"]) != clientSecret ? "unauthorized_client"
        : null;
    if (error != null)
        return Json(new JsonObject { ["error"] = error, ["error_description"] = "Client credentials refused." }, StatusCodes.Status400BadRequest);
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    lock (tokens)
        tokens[token] = DateTime.Now.AddSeconds(tokenLifetime);
    return Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = tokenLifetime });
});

// Pulls: the agent (its start data is kept as StatusAgenta), the alarm settings, the clam settings.
app.MapPost("/api/agenci", async (HttpRequest request) =>
{
    var body = await ReadBody(request) as JsonObject;
    lock (state)
    {
        if (body?["Status"] is JsonObject status)
            state["StatusAgenta"] = status.DeepClone();
        return Envelope(state["Agent"]);
    }
});
app.MapPost("/api/alarmy/ustawienia", () => { lock (state) return Envelope(state["UstawieniaAlarmów"]); });
app.MapPost("/api/configuration/ustawienia-malze-get", () => { lock (state) return Envelope(state["UstawieniaAgentaMałże"]); });

// Pushes of readings, events and alarms: each batch is appended to what is held.
foreach (var (route, name) in new[] { ("/api/odczyty/save", "Odczyty"), ("/api/zdarzenia/save", "Zdarzenia"), ("/api/alarmy/stan/save", "Alarmy") })
{
    app.MapPost(route, async (HttpRequest request) =>
    {
        if (await ReadBody(request) is not JsonArray items)
            return Results.BadRequest();
        lock (state)
            foreach (JsonNode? item in items)
                state[name]!.AsArray().Add(item?.DeepClone());
        return Envelope(items.Count);
    });
}

// Pushes of settings: the newer copy wins (an incoming one is taken unless the held one is later),
// as the agent itself does when it pulls.
app.MapPost("/api/agenci/ustawienia/save", async (HttpRequest request) =>
{
    if (await ReadBody(request) is not JsonObject ustawienia)
        return Results.BadRequest();
    lock (state)
    {
        var agent = state["Agent"]!.AsObject();
        if (!IsOlder(ustawienia, agent["Ustawienia"], "DataModyfikacji"))
            agent["Ustawienia"] = ustawienia;
    }
    return Envelope(true);
});
app.MapPost("/api/configuration/ustawienia-malze-save", async (HttpRequest request) =>
{
    if (await ReadBody(request) is not JsonObject { } body || body["UstawieniaAgentaMałże"] is not JsonArray items)
        return Results.BadRequest();
    lock (state)
        Merge(state["UstawieniaAgentaMałże"]!.AsArray(), items, "NazwaKanału", "DataModyfikacji");
    return Envelope(true);
});
app.MapPost("/api/alarmy/ustawienia/save", async (HttpRequest request) =>
{
    if (await ReadBody(request) is not JsonObject body)
        return Results.BadRequest();
    lock (state)
    {
        var held = state["UstawieniaAlarmów"]!.AsObject();
        foreach (string name in new[] { "UstawieniaAlarmówZamknięcia", "UstawieniaAlarmówObumarcia" })
            if (body[name] is JsonArray items)
                Merge(held[name]!.AsArray(), items, "Stopień", "DataModyfikacji");
        if (body["UstawieniaAlarmówInnych"] is JsonObject inne && !IsOlder(inne, held["UstawieniaAlarmówInnych"], "DateModified"))
            held["UstawieniaAlarmówInnych"] = inne.DeepClone();
    }
    return Envelope(true);
});
app.MapPost("/api/configuration/send-to-cloud-save", async (HttpRequest request) =>
{
    if (await ReadBody(request) is not JsonValue value || !value.TryGetValue(out bool trybPracyCloud))
        return Results.BadRequest();
    lock (state)
        state["TrybPracyCloud"] = trybPracyCloud;
    return Envelope(true);
});

app.MapGet("/_state", () => { lock (state) return Json(state); });
app.MapPost("/_state", async (HttpRequest request) =>
{
    if (await ReadBody(request) is not JsonObject parts)
        return Results.BadRequest();
    lock (state)
    {
        foreach (var (name, value) in parts)
            state[name] = value?.DeepClone();
        return Json(state);
    }
});

app.Start();
Console.WriteLine($"Cloud stand-in listening on http://127.0.0.1:{port}");
app.WaitForShutdown();
return 0;

static async Task<JsonNode?> ReadBody(HttpRequest request)
{
    try
    {
        return await JsonNode.ParseAsync(request.Body);
    }
    catch (JsonException)
    {
        return null;
    }
}

static string? Text(JsonNode? node) => node is JsonValue value && value.TryGetValue(out string? text) ? text : null;

// True when the held copy carries a later date than the incoming one.
static bool IsOlder(JsonNode incoming, JsonNode? held, string dateName)
{
    return held?[dateName] is JsonValue heldDate && heldDate.TryGetValue(out DateTime heldTime)
        && incoming[dateName] is JsonValue incomingDate && incomingDate.TryGetValue(out DateTime incomingTime)
        && incomingTime < heldTime;
}

// Items are matched by their key; a new key is added, a matched item is replaced unless held is newer.
static void Merge(JsonArray held, JsonArray incoming, string keyName, string dateName)
{
    foreach (JsonNode? item in incoming)
    {
        if (item is not JsonObject)
            continue;
        int index = held.ToList().FindIndex(h => JsonNode.DeepEquals(h?[keyName], item[keyName]));
        if (index < 0)
            held.Add(item.DeepClone());
        else if (!IsOlder(item, held[index], dateName))
            held[index] = item.DeepClone();
    }
}

IResult Json(JsonNode? node, int statusCode = StatusCodes.Status200OK) =>
    Results.Content(node?.ToJsonString(jsonOptions) ?? "null", "application/json", Encoding.UTF8, statusCode);

// The reply shape the client reads (CmsApiResponse in 004): {"Succeeded":true,"ResultObject":...}.
IResult Envelope(JsonNode? resultObject) =>
    Json(new JsonObject { ["Succeeded"] = true, ["ResultObject"] = resultObject?.DeepClone() });

// The cloud's own starting state: one agent with its settings, four closing and four death alarm
// levels, the other-alarm settings and eight clam channels M01..M08, all dated at start. The local
// password is the agent's own default, so taking this copy keeps it.
static JsonObject InitialState(DateTime now)
{
    now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Local);
    var ustawienia = new JsonObject
    {
        ["TrybPracyCloud"] = true,
        ["TrybSerwisowy"] = false,
        ["CzasTrwaniaAutokalibracjiWGodzinach"] = 168,
        ["PrógOdpięciaKanałówMałżowych"] = 140,
        ["LiczbaDniLokalnieTrzymanejHistorii"] = 30,
        ["HasłoLokalne"] = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes("Abcd1234"))),
        ["DataModyfikacji"] = now
    };
    var zamknięcia = new JsonArray();
    var obumarcia = new JsonArray();
    var małże = new JsonArray();
    for (int i = 1; i <= 8; i++)
    {
        ustawienia[$"M{i:00}"] = true;
        małże.Add(new JsonObject
        {
            ["NazwaKanału"] = $"M{i:00}", ["WartośćDlaZeraProcent"] = 0, ["WartośćDlaStuProcent"] = 1000, ["Offset"] = 0,
            ["CzyTrwaAutokalibracja"] = false, ["DataUtworzenia"] = now, ["DataModyfikacji"] = now
        });
    }
    for (int stopień = 1; stopień <= 4; stopień++)
    {
        zamknięcia.Add(new JsonObject
        {
            ["Stopień"] = stopień, ["CzyWłączony"] = true, ["CzySygnalizacjaProgram"] = true,
            ["CzySygnalizacjaDźwięk"] = stopień == 4, ["CzySygnalizacjaLampa"] = stopień >= 3,
            ["LiczbaMałż"] = 2 * stopień, ["CzasZamknięcia"] = 5, ["CzasUtrzymaniaZamkniętych"] = 5 * stopień, ["DataModyfikacji"] = now
        });
        obumarcia.Add(new JsonObject
        {
            ["Stopień"] = stopień, ["CzyWłączony"] = true, ["CzySygnalizacjaProgram"] = true,
            ["CzySygnalizacjaDźwięk"] = stopień == 4, ["CzySygnalizacjaLampa"] = stopień >= 3,
            ["LiczbaMałż"] = 2 * stopień, ["CzasOdpięcia"] = 60 * stopień, ["PrógOtwarcia"] = 140, ["DataModyfikacji"] = now
        });
    }
    var inne = new JsonObject
    {
        ["PołączenieCloudProgram"] = true, ["PołączenieCloud"] = true, ["PołączenieCloudOpóźnienieAlarmu"] = 300,
        ["TemperaturaPozaSkaląCzySygnalizacjaProgram"] = false, ["PrzepływPozaZakresemParametrówCzySygnalizacjaProgram"] = false,
        ["KomunikacjaSBMCzySygnalizacjaProgram"] = true, ["KomunikacjaSBMOpóźnienieAlarmu"] = 4,
        ["OtwarciePokrywyCzySygnalizacjaProgram"] = true, ["OtwarciePokrywyCzyKontaktron"] = false,
        ["OtwarciePokrywyTylneCzySygnalizacjaProgram"] = true, ["OtwarciePokrywyTylneCzyKontaktron"] = false,
        ["PompaCzySygnalizacjaProgram"] = false, ["PompaCzyPodłączona"] = false,
        ["DateCreated"] = now, ["DateModified"] = now
    };
    return new JsonObject
    {
        ["Agent"] = new JsonObject
        {
            ["Nazwa"] = "Agent 1", ["Opis"] = "Agent w chmurze zastępczej", ["CzySynchronizowany"] = true, ["IsDeleted"] = false,
            ["Ustawienia"] = ustawienia
        },
        ["UstawieniaAlarmów"] = new JsonObject
        {
            ["UstawieniaAlarmówZamknięcia"] = zamknięcia, ["UstawieniaAlarmówObumarcia"] = obumarcia, ["UstawieniaAlarmówInnych"] = inne
        },
        ["UstawieniaAgentaMałże"] = małże,
        ["StatusAgenta"] = null,
        ["TrybPracyCloud"] = null,
        ["Odczyty"] = new JsonArray(),
        ["Zdarzenia"] = new JsonArray(),
        ["Alarmy"] = new JsonArray(),
        ["Requests"] = new JsonObject()
    };
}
