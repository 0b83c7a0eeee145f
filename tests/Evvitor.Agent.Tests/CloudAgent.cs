// Test fixtures for the cloud sync: CloudStandIn runs the cloud stand-in (stubs/Cloud) from its own
// build output as a process on a loopback port, for one client id and secret; CloudAgent is the
// agent service (AgentFixture) with CloudUrl, CloudClientId and CloudClientSecret pointing at one,
// started before the agent, and short sync intervals.
using System.Diagnostics;
using System.Text.Json.Nodes;

namespace Evvitor.Agent.Tests;

public sealed class CloudStandIn : IDisposable
{
    private readonly Process process;
    private bool stopped;

    /// <summary>Starts it on the given port (0: a free one) and waits until it answers.</summary>
    public CloudStandIn(string clientId, string clientSecret, int port = 0, int tokenLifetimeSeconds = 3600)
    {
        if (port == 0)
        {
            port = AgentFixture.FreePort();
        }

        Port = port;
        Url = $"http://127.0.0.1:{port}/";
        var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        var dll = Path.Combine(bin.FullName, "../../../../../stubs/Cloud/bin", bin.Parent.Name, "net10.0/Cloud.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {port} {clientId} {clientSecret} {tokenLifetimeSeconds}"));
        // Stopped with the tests also when the agent fixture fails in its constructor.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Dispose();
        AgentFixture.WaitFor(() => Answers(), TimeSpan.FromSeconds(30), "the cloud stand-in");
    }

    private bool Answers()
    {
        try
        {
            State();
            return true;
        }
        catch (AggregateException)
        {
            return false;
        }
    }

    public int Port { get; }

    public string Url { get; }

    /// <summary>Everything it holds (GET /_state).</summary>
    public JsonObject State()
    {
        using var http = new HttpClient();
        return JsonNode.Parse(http.GetStringAsync(Url + "_state").Result).AsObject();
    }

    /// <summary>Replaces the given top-level parts of what it holds (POST /_state).</summary>
    public void Replace(JsonObject parts)
    {
        using var http = new HttpClient();
        http.PostAsync(Url + "_state", new StringContent(parts.ToJsonString())).Result.EnsureSuccessStatusCode();
    }

    /// <summary>How many calls the route ("api/...") got so far.</summary>
    public int Requests(string route) => State()["Requests"]["/" + route]?.GetValue<int>() ?? 0;

    /// <summary>Stops it; once stopped, nothing answers on its port.</summary>
    public void Dispose()
    {
        if (stopped)
        {
            return;
        }

        stopped = true;
        process.Kill();
        process.WaitForExit();
        process.Dispose();
    }
}

/// <summary>
/// The agent service against the controller stand-in and a cloud stand-in for client
/// <see cref="ClientId"/> and secret <see cref="Secret"/>; the agent is given agentSecret.
/// </summary>
public sealed class CloudAgent(string agentSecret = CloudAgent.Secret, int configRefreshInterval = 1, int unsentEnqueueLength = 100,
    int tokenLifetimeSeconds = 3600) : AgentFixture, IDisposable
{
    public const string ClientId = "agent";
    public const string Secret = "secret";

    // Set before AgentFixture's constructor calls Configure.
    private readonly string agentSecret = agentSecret;
    private readonly int configRefreshInterval = configRefreshInterval;
    private readonly int unsentEnqueueLength = unsentEnqueueLength;
    private readonly int tokenLifetimeSeconds = tokenLifetimeSeconds;

    public CloudStandIn Cloud { get; private set; }

    protected override void Configure()
    {
        Cloud = new CloudStandIn(ClientId, Secret, 0, tokenLifetimeSeconds);
        SetSetting("CloudUrl", Cloud.Url);
        SetSetting("CloudClientId", ClientId);
        SetSetting("CloudClientSecret", agentSecret);
        SetSetting("ConfigRefreshInterval", configRefreshInterval);
        SetSetting("UnsentEnqueueInterval", 1);
        SetSetting("UnsentEnqueueLength", unsentEnqueueLength);
    }

    /// <summary>Stops the cloud stand-in (if it runs) and starts another on the same port, for the given secret.</summary>
    public void RestartCloud(string secret = Secret)
    {
        Cloud.Dispose();
        Cloud = new CloudStandIn(ClientId, secret, Cloud.Port, tokenLifetimeSeconds);
    }

    public new void Dispose()
    {
        try
        {
            base.Dispose();
        }
        finally
        {
            Cloud.Dispose();
        }
    }
}
