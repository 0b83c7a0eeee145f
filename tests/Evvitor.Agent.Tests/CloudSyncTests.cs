/*
 * Each test builds its own CloudAgent, a fresh agent service with a CloudStandIn started before
 * it, and disposes both at the end through using. Every test therefore starts from empty databases
 * and a fresh cloud. Tests change the cloud by reading State, editing the JSON and posting parts
 * back with Replace, and change the agent through its databases or local API. They then poll both
 * sides: the agent's databases for rows taken or marked sent, and the CloudStandIn state and
 * per-route call counts for what arrived.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Xunit;

namespace Evvitor.Agent.Tests;

/// <summary>
/// The agent's sync with its cloud: the agent service against the controller stand-in and
/// the cloud stand-in, one of each per test.
/// </summary>
public class CloudSyncTests
{
    /// <summary>
    /// Waits in this class allow 30 s, twice the alarm tests' timeout.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Counts readings still flagged IsSentToServer = 0 in the readings database.
    /// </summary>
    private static long UnsentReadings(AgentFixture agent) => agent.Count(agent.OdczytyDbPath, "SELECT COUNT(*) AS N FROM OdczytySterownika WHERE IsSentToServer = 0");

    /// <summary>
    /// Sums calls to the push routes for readings, events and agent settings. A sum that stays the
    /// same means nothing was pushed in between.
    /// </summary>
    private static int Pushes(CloudStandIn cloud) => cloud.Requests("api/odczyty/save") + cloud.Requests("api/zdarzenia/save") + cloud.Requests("api/agenci/ustawienia/save");

    [Fact]
    public void AWrongSecretLeavesTheAgentNotConnectedAndTheRightOneGetsATokenKeptUntilAboutToExpire()
    {
        // The agent is given secret "other" while the cloud accepts "secret", so its login fails.
        // The short token lifetime is used for the renewal check further on.
        using var agent = new CloudAgent(agentSecret: "other", tokenLifetimeSeconds: 36);
        AgentFixture.WaitFor(() => agent.Events("Brak połączenia z serwerem.") == 1, Timeout, "the not-connected event");
        Assert.Equal(0, agent.Events("Nawiązano połączenie z serwerem."));
        // With the login refused, no reading reaches the cloud.
        Assert.Empty(agent.Cloud.State()["Odczyty"].AsArray());

        // The cloud now takes the agent's secret; a token lives 36 s and is kept until 30 s before.
        agent.RestartCloud("other");
        AgentFixture.WaitFor(() => agent.Events("Nawiązano połączenie z serwerem.") == 1, Timeout, "the connected event");
        // A 36 s lifetime with renewal 30 s early means the token is renewed about 6 s after
        // login, so a second login call arrives well within the timeout.
        AgentFixture.WaitFor(() => agent.Cloud.Requests("api/login/single-step-default-scope") >= 2, Timeout, "a second token");
        // By then the agent has also called api/agenci at least three times.
        Assert.True(agent.Cloud.Requests("api/agenci") >= 3);
        // The not-connected event is not written again once the agent connects.
        Assert.Equal(1, agent.Events("Brak połączenia z serwerem."));
    }

    [Fact]
    public async Task AFreshAgentTakesTheCloudsSettingsAndLaterOnesWhereTheCloudsAreNewer()
    {
        using var agent = new CloudAgent();
        var name = await agent.Post("api/dashboard/get-agent-name");
        // A fresh database takes the cloud's settings on the first sync: the name Agent 1, four
        // mussels for closing level 2, and 1000 as M03's hundred-percent value.
        Assert.Equal("Agent 1", name.GetProperty("ResultObject").GetString());
        Assert.Equal(4L, agent.Query(agent.AgentDbPath, "SELECT LiczbaMałż FROM UstawieniaAlarmówZamknięcia WHERE Stopien = 2").Single()["LiczbaMałż"]);
        Assert.Equal(1000L, agent.Query(agent.AgentDbPath, "SELECT WartośćDlaStuProcent FROM UstawieniaMałże WHERE NazwaKanału = 'M03'").Single()["WartośćDlaStuProcent"]);

        var state = agent.Cloud.State();
        // Dating the edits two seconds ahead makes the cloud's DataModyfikacji later than anything
        // the agent has stored, so these edits win.
        var now = DateTime.Now.AddSeconds(2);
        state["Agent"]["Nazwa"] = "Agent 2";
        state["Agent"]["Ustawienia"]["PrógOdpięciaKanałówMałżowych"] = 150;
        state["Agent"]["Ustawienia"]["DataModyfikacji"] = now;
        // Index 1 of the cloud's closing levels is level 2, and index 2 of UstawieniaAgentaMałże
        // is M03, as the database checks below pair them.
        state["UstawieniaAlarmów"]["UstawieniaAlarmówZamknięcia"][1]["LiczbaMałż"] = 7;
        state["UstawieniaAlarmów"]["UstawieniaAlarmówZamknięcia"][1]["DataModyfikacji"] = now;
        state["UstawieniaAgentaMałże"][2]["Offset"] = 33;
        state["UstawieniaAgentaMałże"][2]["DataModyfikacji"] = now;
        // Only the three edited parts are replaced. DeepClone is needed because a JsonNode can
        // belong to only one parent.
        agent.Cloud.Replace(new JsonObject { ["Agent"] = state["Agent"].DeepClone(), ["UstawieniaAlarmów"] = state["UstawieniaAlarmów"].DeepClone(), ["UstawieniaAgentaMałże"] = state["UstawieniaAgentaMałże"].DeepClone() });

        AgentFixture.WaitFor(() => agent.Count(agent.AgentDbPath, "SELECT PrógOdpięciaKanałówMałżowych AS N FROM UstawieniaAgenta") == 150
            && agent.Count(agent.AgentDbPath, "SELECT LiczbaMałż AS N FROM UstawieniaAlarmówZamknięcia WHERE Stopien = 2") == 7
            && agent.Count(agent.AgentDbPath, "SELECT Offset AS N FROM UstawieniaMałże WHERE NazwaKanału = 'M03'") == 33, Timeout, "the cloud's newer settings");
        // The name is read through the API only after the settings sync is visible in the
        // database.
        name = await agent.Post("api/dashboard/get-agent-name");
        Assert.Equal("Agent 2", name.GetProperty("ResultObject").GetString());
    }

    // A level the database lacks at the start is taken from the cloud; a later change of that
    // level in the database is still taken, and reaches the cloud.
    [Fact]
    public void ALevelTakenFromTheCloudThatTheDatabaseThenChangesReachesTheCloud()
    {
        using var agent = new CloudAgent();
        const string level4 = "SELECT COUNT(*) AS N FROM UstawieniaAlarmówZamknięcia WHERE Stopien = 4";
        // The row is deleted while the service is stopped, so the service starts on a database
        // that lacks level 4.
        Assert.Equal(0, agent.Stop());
        RestartTests.Execute(agent.AgentDbPath, "DELETE FROM UstawieniaAlarmówZamknięcia WHERE Stopien = 4");
        agent.Start();
        // The missing level comes back from the cloud's copy.
        AgentFixture.WaitFor(() => agent.Count(agent.AgentDbPath, level4) == 1, Timeout, "level 4 from the cloud");

        // Dating the change two seconds ahead makes the local level newer than the cloud's, so it
        // is the one pushed.
        RestartTests.Execute(agent.AgentDbPath, "UPDATE UstawieniaAlarmówZamknięcia SET LiczbaMałż = 9, DataModyfikacji = $p0 WHERE Stopien = 4", DateTime.Now.AddSeconds(2));
        // Index 3 of the cloud's closing levels is level 4.
        AgentFixture.WaitFor(() => (int)agent.Cloud.State()["UstawieniaAlarmów"]["UstawieniaAlarmówZamknięcia"][3]["LiczbaMałż"] == 9, Timeout, "the changed level in the cloud");
    }

    [Fact]
    public async Task ReadingsEventsAndAlarmsReachTheCloudMarkedSentAndChangedSettingsAreSent()
    {
        using var agent = new CloudAgent();
        // The front lid sensor on input 1, with its reed switch on (taken from the cloud), then opened.
        var state = agent.Cloud.State();
        // Both edits are dated two seconds ahead so the agent takes them. UstawieniaAlarmówInnych
        // keeps its date under DateModified.
        state["Agent"]["Ustawienia"]["CzujnikOtwarciaPokrywyPrzódNumerKanału"] = 1;
        state["Agent"]["Ustawienia"]["DataModyfikacji"] = DateTime.Now.AddSeconds(2);
        state["UstawieniaAlarmów"]["UstawieniaAlarmówInnych"]["OtwarciePokrywyCzyKontaktron"] = true;
        state["UstawieniaAlarmów"]["UstawieniaAlarmówInnych"]["DateModified"] = DateTime.Now.AddSeconds(2);
        agent.Cloud.Replace(new JsonObject { ["Agent"] = state["Agent"].DeepClone(), ["UstawieniaAlarmów"] = state["UstawieniaAlarmów"].DeepClone() });
        // Waits for the synced reed switch setting before opening the lid.
        AgentFixture.WaitFor(() => agent.Count(agent.AgentDbPath, "SELECT COUNT(*) AS N FROM UstawieniaAlarmówInnych WHERE OtwarciePokrywyCzyKontaktron") == 1, Timeout, "the lid settings");
        // Bit 0 of register 51 opens the front lid, and the resulting alarm must then reach the
        // cloud.
        agent.Controller[51] = 1;

        AgentFixture.WaitFor(() => agent.Cloud.State()["Alarmy"].AsArray().Count > 0, Timeout, "an alarm in the cloud");
        // An alarm counts as delivered once the cloud holds it and the agent has flagged it
        // IsSentToServer.
        AgentFixture.WaitFor(() => agent.Count(agent.AgentDbPath, "SELECT COUNT(*) AS N FROM Alarmy WHERE IsSentToServer") > 0, Timeout, "an alarm marked sent");
        AgentFixture.WaitFor(() => agent.Count(agent.OdczytyDbPath, "SELECT COUNT(*) AS N FROM OdczytySterownika WHERE IsSentToServer") >= 3, Timeout, "readings marked sent");
        // Events use CzyWysłanoDoChmury as their sent flag, and the single startup event must be
        // both stored and flagged.
        AgentFixture.WaitFor(() => agent.Events("Włączenie agenta.") == 1 && agent.Count(agent.AgentDbPath, "SELECT COUNT(*) AS N FROM Zdarzenia WHERE CzyWysłanoDoChmury AND Opis = 'Włączenie agenta.'") == 1, Timeout, "the startup event marked sent");
        state = agent.Cloud.State();
        Assert.True(state["Odczyty"].AsArray().Count >= 3);
        Assert.Contains(state["Zdarzenia"].AsArray(), z => (string)z["Opis"] == "Włączenie agenta.");

        // Agent, alarm and clam settings changed through the local API.
        Assert.True((await agent.Post("api/configuration/cloud-and-local-settings-save", new { TrybPracyCloud = true, LiczbaDniLokalnieTrzymanejHistorii = 45, CzasTrwaniaAutokalibracjiWGodzinach = 168 }, true)).GetProperty("Succeeded").GetBoolean());
        Assert.True((await agent.Post("api/alarms-configuration/close-settings-save", new { Stopien = 2, CzyWlaczony = true, LiczbaMalzy = 9, CzasZamkniecia = 5, CzasUtrzymaniaZamknietych = 10 }, true)).GetProperty("Succeeded").GetBoolean());
        Assert.True((await agent.Post("api/configuration/clam-replacement-save", new { NumerKanalu = 3 }, true)).GetProperty("Succeeded").GetBoolean());
        AgentFixture.WaitFor(() =>
        {
            var held = agent.Cloud.State();
            // Index 1 is closing level 2 and index 2 is channel 3. The replacement only has to set
            // DataOstatniejWymianyOsobnika.
            return (int)held["Agent"]["Ustawienia"]["LiczbaDniLokalnieTrzymanejHistorii"] == 45
                && (int)held["UstawieniaAlarmów"]["UstawieniaAlarmówZamknięcia"][1]["LiczbaMałż"] == 9
                && held["UstawieniaAgentaMałże"][2]["DataOstatniejWymianyOsobnika"] != null;
        }, Timeout, "the changed settings in the cloud");
    }

    [Fact]
    public void UnsentReadingsBeyondAFullSendQueueWaitForLaterPassesAndThenReachTheCloud()
    {
        // The send queue takes 3 readings; no sync comes during the test, so the agent stays in cloud
        // mode while its cloud, a port that takes connections and never answers, holds the sender.
        // Tokens are renewed at every call.
        using var agent = new CloudAgent(configRefreshInterval: 600, unsentEnqueueLength: 3, tokenLifetimeSeconds: 31);
        // At least one reading must reach the cloud first, so the sender is known to work before
        // it is blocked.
        AgentFixture.WaitFor(() => agent.Cloud.State()["Odczyty"].AsArray().Count > 0, Timeout, "readings in the cloud");
        agent.Cloud.Dispose();
        // The listener binds the old port but never accepts. The OS still completes connections
        // into its backlog, so the agent's requests hang instead of being refused.
        var silent = new TcpListener(IPAddress.Loopback, agent.Cloud.Port);
        silent.Start();
        // More than 6 unsent readings is over twice the queue length of 3.
        AgentFixture.WaitFor(() => UnsentReadings(agent) > 6, Timeout, "more unsent readings than the queue takes");

        // A pass ends once the queue is full, rather than spinning on the readings left.
        var stat = $"/proc/{agent.ProcessId}/stat";
        // After the ')' that closes the process name in /proc/<pid>/stat, the fields start at
        // state. Indices 11 and 12 are therefore utime and stime, the user and system CPU time in
        // clock ticks.
        long CpuTicks() => File.ReadAllText(stat).Split(')')[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)[11..13].Sum(long.Parse);
        var ticks = CpuTicks();
        Thread.Sleep(3000);
        // Fewer than 150 ticks of CPU in 3 s means the sender is waiting rather than looping over
        // the readings left.
        Assert.True(CpuTicks() - ticks < 150, $"{CpuTicks() - ticks} clock ticks of CPU in 3 s");

        // The highest reading id now marks the end of the readings held back while the cloud was
        // silent.
        var last = agent.Count(agent.OdczytyDbPath, "SELECT MAX(Id) AS N FROM OdczytySterownika");
        // Stopping the listener frees the port for the new CloudStandIn.
        silent.Stop();
        agent.RestartCloud();
        // Every reading up to that id, including those beyond the queue's 3, must be marked sent
        // once the cloud answers again.
        AgentFixture.WaitFor(() => agent.Count(agent.OdczytyDbPath, "SELECT COUNT(*) AS N FROM OdczytySterownika WHERE IsSentToServer = 0 AND Id <= $p0", last) == 0, Timeout,
            "the readings held back marked sent");
        Assert.True(agent.Cloud.State()["Odczyty"].AsArray().Count > 6);
    }

    [Fact]
    public async Task SwitchingCloudModeOffTellsTheCloudAndStopsThePushes()
    {
        using var agent = new CloudAgent();
        AgentFixture.WaitFor(() => agent.Cloud.State()["Odczyty"].AsArray().Count > 0, Timeout, "readings in the cloud");

        var saved = await agent.Post("api/configuration/cloud-and-local-settings-save", new { TrybPracyCloud = false, LiczbaDniLokalnieTrzymanejHistorii = 30, CzasTrwaniaAutokalibracjiWGodzinach = 168 }, true);
        Assert.True(saved.GetProperty("Succeeded").GetBoolean());
        // The cloud already shows the mode off when the save call returns.
        Assert.False((bool)agent.Cloud.State()["TrybPracyCloud"]);

        // Gives pushes already under way time to finish before counting.
        Thread.Sleep(1500);
        var pushes = Pushes(agent.Cloud);
        var unsent = UnsentReadings(agent);
        Thread.Sleep(3000);
        // No push route gets a call in 3 s while unsent readings keep growing: readings are still
        // stored, and only the sending has stopped.
        Assert.Equal(pushes, Pushes(agent.Cloud));
        Assert.True(UnsentReadings(agent) > unsent);
    }
}
