// Test fixture: the agent service (007) as Program joins it, run from its own build output as a
// process here, with all it needs: a socat pty pair for the serial line, the controller stand-in
// (stubs/Controller) in this process on one end (Controller[address] reads and sets its registers),
// a registry store folder of its own (MONO_REGISTRY_PATH) holding the agent's settings, data and log
// folders, and an HTTP client for the local API on a free loopback port. The cloud address points at
// a closed loopback port, so the agent runs as not connected; a derived fixture overrides Configure
// to set other settings (SetSetting) before the first start.
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Stubs.Controller;
using Xunit;

// Each test class runs its own agent and stand-ins; one at a time, so a slow machine doesn't make
// the controller's 1 s answers time out.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Evvitor.Agent.Tests;

public class AgentFixture : IDisposable
{
    /// <summary>The local password a new agent database is seeded with.</summary>
    public const string LocalPassword = "Abcd1234";

    private Process socat;
    private readonly StringBuilder output = new();
    private Process agent;

    public AgentFixture()
    {
        Folder = Directory.CreateTempSubdirectory("evvitor-agent-").FullName;
        RegistryPath = Path.Combine(Folder, "registry");
        AgentDbPath = Path.Combine(Folder, "data", "Evvitor.db");
        OdczytyDbPath = Path.Combine(Folder, "data", "Odczyty.db");
        AuditDbPath = Path.Combine(Folder, "data", "Evvitor_Audits.db");
        LogPath = Path.Combine(Folder, "log", "Log.txt");
        ControllerLine = Path.Combine(Folder, "ctl");
        AgentLine = Path.Combine(Folder, "agent");
        ApiBaseUrl = $"http://127.0.0.1:{FreePort()}";
        Directory.CreateDirectory(Path.GetDirectoryName(AgentDbPath));
        Http = new HttpClient { BaseAddress = new Uri(ApiBaseUrl), Timeout = TimeSpan.FromSeconds(30) };

        StartLine();

        SetSetting("AgentDbFilePath", AgentDbPath);
        SetSetting("OdczytyDbFilePath", OdczytyDbPath);
        SetSetting("LoggerFilePath", LogPath);
        SetSetting("MinimumLevel", "Information");
        SetSetting("ComPort", AgentLine);
        SetSetting("ApiServerBaseUrl", ApiBaseUrl);
        SetSetting("CloudUrl", $"http://127.0.0.1:{FreePort()}");
        Configure();
        Start();
    }

    public string Folder { get; }
    public string RegistryPath { get; }
    public string AgentDbPath { get; }
    public string OdczytyDbPath { get; }
    public string AuditDbPath { get; }
    public string LogPath { get; }
    public string ControllerLine { get; }
    public string AgentLine { get; }
    public string ApiBaseUrl { get; }
    public HttpClient Http { get; }

    /// <summary>The service process's id while it runs.</summary>
    public int ProcessId => agent.Id;

    /// <summary>The controller stand-in while it runs (null between StopController and StartController).</summary>
    public ControllerStandIn Controller { get; private set; }

    /// <summary>What the service process wrote to its standard output and error so far.</summary>
    public string Output
    {
        get { lock (output) { return output.ToString(); } }
    }

    /// <summary>Called once before the first start, after the fixture's own settings are written.</summary>
    protected virtual void Configure()
    {
    }

    /// <summary>
    /// Writes one value of HKLM\SOFTWARE\Evvitor\Agent into the store (an int as a DWord, anything
    /// else as a string); the service reads the store at each use.
    /// </summary>
    public void SetSetting(string name, object value)
    {
        var file = Path.Combine(RegistryPath, "LocalMachine", "software", "evvitor", "agent", "values.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        var values = File.Exists(file) ? XElement.Load(file) : new XElement("values");
        values.Elements("value").Where(v => (string)v.Attribute("name") == name).Remove();
        values.Add(new XElement("value", new XAttribute("name", name), new XAttribute("type", value is int ? "int" : "string"), value.ToString()));
        values.Save(file + ".tmp");
        File.Move(file + ".tmp", file, true);
    }

    /// <summary>Starts the socat pty pair and the controller stand-in on it.</summary>
    public void StartLine()
    {
        socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={ControllerLine} pty,raw,echo=0,link={AgentLine}"));
        WaitFor(() => File.Exists(ControllerLine) && File.Exists(AgentLine), TimeSpan.FromSeconds(10), "the socat pty pair");
        StartController();
    }

    /// <summary>Takes the whole line away, as an unplugged cable: the stand-in and the pty pair.</summary>
    public void StopLine()
    {
        StopController();
        socat.Kill();
        socat.WaitForExit();
        socat.Dispose();
        File.Delete(ControllerLine);
        File.Delete(AgentLine);
    }

    public void StartController()
    {
        Controller = new ControllerStandIn(ControllerLine, 1);
        Controller.Start();
    }

    public void StopController()
    {
        Controller?.Dispose();
        Controller = null;
    }

    /// <summary>Starts the service and waits until its local API answers.</summary>
    public void Start()
    {
        var dll = Path.Combine(RepositoryRoot, "007_EvvitorAgentService", "bin", Configuration, "net10.0", "Evvitor.Agent.Service.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\"")
        {
            WorkingDirectory = Folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["MONO_REGISTRY_PATH"] = RegistryPath;
        // The worker's 'running at' line every 100 ms is left out.
        start.Environment["Logging__LogLevel__Evvitor"] = "Warning";
        agent = new Process { StartInfo = start };
        agent.OutputDataReceived += (_, e) => { lock (output) { output.AppendLine(e.Data); } };
        agent.ErrorDataReceived += (_, e) => { lock (output) { output.AppendLine(e.Data); } };
        agent.Start();
        agent.BeginOutputReadLine();
        agent.BeginErrorReadLine();
        WaitFor(() => agent.HasExited || PostText("api/test/ping", "").Result.StartsWith("Pong"), TimeSpan.FromSeconds(60), "the local API");
        if (agent.HasExited)
        {
            throw new InvalidOperationException($"The agent service ended with {agent.ExitCode}:\n{Output}");
        }
    }

    /// <summary>Stops the service as the system does (SIGTERM) and returns its exit code.</summary>
    public int Stop()
    {
        if (agent == null)
        {
            return 0;
        }

        kill(agent.Id, 15);
        if (!agent.WaitForExit(30000))
        {
            agent.Kill();
            throw new TimeoutException($"The agent service did not stop:\n{Output}");
        }

        agent.WaitForExit();
        var exitCode = agent.ExitCode;
        agent.Dispose();
        agent = null;
        return exitCode;
    }

    /// <summary>POSTs a JSON body (null gives an empty one) and returns the JSON answer, whatever its status.</summary>
    public async Task<JsonElement> Post(string path, object body = null, bool withPassword = false)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = JsonContent.Create(body) };
        if (withPassword)
        {
            request.Headers.TryAddWithoutValidation("Authorization", LocalPassword);
        }

        using var response = await Http.SendAsync(request);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>POSTs a JSON body and returns the answer as text; "" when nothing answers.</summary>
    public async Task<string> PostText(string path, object body)
    {
        try
        {
            using var response = await Http.PostAsync(path, JsonContent.Create(body));
            return await response.Content.ReadAsStringAsync();
        }
        catch (HttpRequestException)
        {
            return "";
        }
    }

    /// <summary>POSTs a body with the local password, asserts that it succeeded and returns its ResultObject.</summary>
    public async Task<JsonElement> Save(string path, object body)
    {
        var answer = await Post(path, body, withPassword: true);
        Assert.True(answer.GetProperty("Succeeded").GetBoolean(), answer.ToString());
        return answer.GetProperty("ResultObject");
    }

    /// <summary>The value of the dashboard's tile for the channel of that name ("M01".."M08").</summary>
    public async Task<JsonElement> ChannelTile(string name) => (await Post("api/dashboard/get")).GetProperty("ResultObject").EnumerateArray()
        .Select(i => i.TryGetProperty("Value", out var value) ? value : i)
        .Single(v => v.ValueKind == JsonValueKind.Object && v.TryGetProperty("Name", out var tileName) && tileName.GetString() == name);

    /// <summary>Reads settings (getPath), changes them and saves them (savePath, as Save); returns the save's ResultObject.</summary>
    public async Task<JsonElement> Edit(string getPath, string savePath, Action<JsonObject> change)
    {
        var settings = JsonNode.Parse((await Post(getPath)).GetProperty("ResultObject").GetRawText())!.AsObject();
        change(settings);
        return await Save(savePath, settings);
    }

    /// <summary>
    /// The rows of a query on one of the agent's databases, read-only, as column name → value; the
    /// values are the parameters $p0, $p1, ... (null as NULL).
    /// </summary>
    public List<Dictionary<string, object>> Query(string database, string sql, params object[] values)
    {
        using var connection = new SqliteConnection($"Data Source={database};Mode=ReadOnly;Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        for (var i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue($"$p{i}", values[i] ?? DBNull.Value);
        }

        using var reader = command.ExecuteReader();
        var rows = new List<Dictionary<string, object>>();
        while (reader.Read())
        {
            rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
        }

        return rows;
    }

    /// <summary>The column N of a query's first row (as Query).</summary>
    public long Count(string database, string sql, params object[] values) => (long)Query(database, sql, values)[0]["N"];

    /// <summary>How many events with that description are stored after the event id since, of the kind rodzaj when given.</summary>
    public long Events(string opis, long since = 0, int? rodzaj = null) => Count(AgentDbPath,
        "SELECT COUNT(*) AS N FROM Zdarzenia WHERE Opis = $p0 AND Id > $p1 AND RodzajZdarzenia = IFNULL($p2, RodzajZdarzenia)", opis, since, rodzaj);

    public static void WaitFor(Func<bool> condition, TimeSpan timeout, string what)
    {
        var stopwatch = Stopwatch.StartNew();
        while (!condition())
        {
            if (stopwatch.Elapsed > timeout)
            {
                throw new TimeoutException($"Waited {timeout.TotalSeconds} s for {what}.");
            }

            Thread.Sleep(200);
        }
    }

    public void Dispose()
    {
        try
        {
            Stop();
        }
        finally
        {
            StopController();
            socat.Kill();
            socat.WaitForExit();
            socat.Dispose();
            Http.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    protected static string RepositoryRoot
    {
        get
        {
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "Program.sln")))
            {
                directory = directory.Parent;
            }

            return directory.FullName;
        }
    }

    /// <summary>The build configuration of these tests (bin/&lt;configuration&gt;/net10.0), which 007 is built in too.</summary>
    protected static string Configuration => new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/')).Parent.Name;

    public static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    [DllImport("libc", SetLastError = true)]
    private static extern int kill(int pid, int sig);
}
