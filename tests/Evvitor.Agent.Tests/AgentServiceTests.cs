/*
 * Drives the agent service process held by one AgentFixture shared by the whole class. Tests write
 * input registers on agent.Controller, query what the agent stored in its agent, readings and
 * audit SQLite databases, and call its local HTTP API. All tests run against the same process and
 * data, so a test that stops the service starts it again before it ends. Assertions pick rows by
 * the values the test just wrote, or compare against counts taken before acting, so they hold
 * whatever earlier tests left behind.
 */
using System.Text.Json;
using Stubs.Controller;
using Xunit;

namespace Evvitor.Agent.Tests;

/// <summary>
/// The agent service's jobs, through the service process against the controller stand-in;
/// every test leaves the service and the stand-in running.
/// </summary>
public class AgentServiceTests : IClassFixture<AgentFixture>
{
    private readonly AgentFixture agent;

    public AgentServiceTests(AgentFixture agent)
    {
        this.agent = agent;
    }

    [Fact]
    public void StartStoresTheStartupEventAndStopEndsTheServiceWhichStartsAgainOnTheSameData()
    {
        // The wait comes first because the startup event is written after the process is already
        // running. The count taken next is the baseline, since earlier tests in the class may have
        // restarted the service and added more startup events.
        AgentFixture.WaitFor(() => agent.Events("Włączenie agenta.") > 0, TimeSpan.FromSeconds(10), "the startup event");
        var startups = agent.Events("Włączenie agenta.");

        // The value Stop returns must be 0, and the captured output must hold no "fail:" entry.
        Assert.Equal(0, agent.Stop());
        Assert.DoesNotContain("fail:", agent.Output);

        agent.Start();
        // Exactly one more startup event, rather than a count starting over, shows the restarted
        // service kept the same databases.
        AgentFixture.WaitFor(() => agent.Events("Włączenie agenta.") == startups + 1, TimeSpan.FromSeconds(10), "the second startup event");
    }

    [Fact]
    public async Task StartCreatesAndSeedsTheDatabases()
    {
        // The seeded settings row must hold TrybPracyCloud 1, 168 hours of autocalibration and a
        // threshold of 140, each read back as a SQLite integer, which is a long.
        var settings = agent.Query(agent.AgentDbPath, "SELECT TrybPracyCloud, CzasTrwaniaAutokalibracjiWGodzinach, PrógOdpięciaKanałówMałżowych FROM UstawieniaAgenta");
        Assert.Equal(new object[] { 1L, 168L, 140L }, settings.Single().Values);
        // The schema version stored for the Evvitor database must be 3.
        Assert.Equal(3L, agent.Query(agent.AgentDbPath, "SELECT Version FROM DatabaseVersions WHERE Name = 'Evvitor'").Single()["Version"]);
        Assert.Equal(1, agent.Count(agent.AgentDbPath, "SELECT COUNT(*) AS N FROM UstawieniaAlarmówInnych"));
        // The level tables are checked by the sum of their Stopien values; 10 matches levels 1, 2,
        // 3 and 4 seeded once each.
        Assert.Equal(10, agent.Count(agent.AgentDbPath, "SELECT SUM(Stopien) AS N FROM UstawieniaAlarmówObumarcia"));
        Assert.Equal(10, agent.Count(agent.AgentDbPath, "SELECT SUM(Stopien) AS N FROM UstawieniaAlarmówZamknięcia"));
        // Only the existence of the OdczytySterownika table is checked here, not its rows.
        Assert.Equal(1, agent.Count(agent.OdczytyDbPath, "SELECT COUNT(*) AS N FROM sqlite_master WHERE name = 'OdczytySterownika'"));

        // The audit database is made with the first audit entry: an API call that throws.
        var error = await agent.Post("api/odczyty/get-latest-reading-for-channel");
        // No body is posted, so the call fails, and the failure is reported in the JSON through
        // Succeeded false.
        Assert.False(error.GetProperty("Succeeded").GetBoolean());
        Assert.Equal(1, agent.Count(agent.AuditDbPath, "SELECT COUNT(*) AS N FROM sqlite_master WHERE name = 'Audits'"));
    }

    [Fact]
    public void StartPullsTheChannelCalibrationFromTheController()
    {
        // Writes calibration for channels 1 to 8 into eight-register blocks starting at
        // SettingsStart + 8k. For k = 3 that puts 803 at SettingsStart + 28, 153 at + 29 and -3 at
        // + 30.
        for (var k = 1; k <= 8; k++)
        {
            agent.Controller[ControllerStandIn.SettingsStart + 8 * k + 4] = (ushort)(800 + k);
            agent.Controller[ControllerStandIn.SettingsStart + 8 * k + 5] = (ushort)(150 + k);
            // Registers are unsigned 16-bit, so a negative offset is stored as its two's
            // complement: -1 becomes 65535. The agent must read it back as signed for Offset to
            // show -1.
            agent.Controller[ControllerStandIn.SettingsStart + 8 * k + 6] = unchecked((ushort)(short)-k);
        }

        // The calibration is pulled when the service starts, so the restart is what carries the
        // new register values into UstawieniaMałże.
        Assert.Equal(0, agent.Stop());
        agent.Start();

        var rows = agent.Query(agent.AgentDbPath, "SELECT NazwaKanału, WartośćDlaZeraProcent, WartośćDlaStuProcent, Offset FROM UstawieniaMałże ORDER BY NazwaKanału");
        // The expected rows give the mapping: register + 5 goes to WartośćDlaZeraProcent, + 4 to
        // WartośćDlaStuProcent and + 6 to Offset, under names M01 to M08. For k = 3 the row reads
        // "M03 153 803 -3".
        Assert.Equal(
            Enumerable.Range(1, 8).Select(k => $"M0{k} {150 + k} {800 + k} {-k}"),
            rows.Select(r => string.Join(" ", r.Values)));
    }

    [Fact]
    public async Task ReadingsAreStoredPeriodicallyWithTemperatureAndFlow()
    {
        // Puts the thermometer on input 9 and the flow meter on input 10. The temperature scale is
        // linear, from raw 0 at 0 °C to raw 1000 at 100 °C, and each pulse counts half a litre.
        await agent.Edit("api/configuration/channels-get", "api/configuration/channels-save", changed =>
        {
            changed["TermometrNumerKanalu"] = 9;
            changed["PrzeplywomierzNumerKanalu"] = 10;
            changed["TemperaturaPunktNiskiWartoscSurowa"] = 0;
            changed["TemperaturaPunktNiskiStopnieCelsjusza"] = 0;
            changed["TemperaturaPunktWysokiWartoscSurowa"] = 1000;
            changed["TemperaturaPunktWysokiStopnieCelsjusza"] = 100;
            changed["PrzepływomierzLitryNaImpuls"] = 0.5;
        });
        for (var k = 1; k <= 8; k++)
        {
            // Register k holds channel k's raw value and register 17 + k holds its percent.
            // Channel 1 gets 310 and 11; channel 8 gets 380 and 18.
            agent.Controller[k] = (ushort)(300 + 10 * k);
            agent.Controller[17 + k] = (ushort)(10 + k);
        }

        // Raw 250 scales to 25 °C, and 40 pulses at 0.5 L each give 20 L; these are the last four
        // numbers expected below.
        agent.Controller[9] = 250;
        agent.Controller[10] = 40;

        // Filtering on the new channel 1 and temperature values skips readings stored before the
        // registers changed, including rows left by earlier tests.
        const string sql = "SELECT WartośćK1, ProcentK1, WartośćK2, ProcentK2, WartośćK3, ProcentK3, WartośćK4, ProcentK4, WartośćK5, ProcentK5, WartośćK6, ProcentK6, WartośćK7, ProcentK7, WartośćK8, ProcentK8, " +
            "WartośćTemperatury, Temperatura, WartośćPrzepływomierza, LitryPrzepływomierza FROM OdczytySterownika WHERE WartośćK1 = 310 AND WartośćTemperatury = 250";
        // Waiting for two matching rows, not one, shows that readings keep being stored over time.
        AgentFixture.WaitFor(() => agent.Query(agent.OdczytyDbPath, sql).Count >= 2, TimeSpan.FromSeconds(15), "readings of the new values");
        Assert.Equal(
            "310 11 320 12 330 13 340 14 350 15 360 16 370 17 380 18 250 25 40 20",
            string.Join(" ", agent.Query(agent.OdczytyDbPath, sql)[0].Values.Select(v => Convert.ToDouble(v))));
    }

    [Fact]
    public void AFailedReadGivesTheControllerLinkEvent()
    {
        // A stored reading shows the controller link is up first, so the lost-link event that
        // follows belongs to this test.
        AgentFixture.WaitFor(() => agent.Count(agent.OdczytyDbPath, "SELECT COUNT(*) AS N FROM OdczytySterownika") > 0, TimeSpan.FromSeconds(10), "a reading");
        var lost = agent.Events("Utrata łączności z kontrolerem.");

        // The finally block brings the controller back even if the wait times out, because later
        // tests share it.
        agent.StopController();
        try
        {
            AgentFixture.WaitFor(() => agent.Events("Utrata łączności z kontrolerem.") == lost + 1, TimeSpan.FromSeconds(30), "the lost-link event");
        }
        finally
        {
            agent.StartController();
        }

        // The count taken after reconnecting is the baseline; any higher count proves that reads
        // have resumed.
        var readings = agent.Count(agent.OdczytyDbPath, "SELECT COUNT(*) AS N FROM OdczytySterownika");
        AgentFixture.WaitFor(() => agent.Count(agent.OdczytyDbPath, "SELECT COUNT(*) AS N FROM OdczytySterownika") > readings, TimeSpan.FromSeconds(30), "readings after the controller is back");
    }

    [Fact]
    public async Task TheLocalApiAnswersFromTheReadings()
    {
        agent.SetSetting("AgentDisplayName", "Stanowisko 1");
        // Raw value 420 for channel 1 goes in register 1, and percent 42 in register 18 (17 + 1).
        agent.Controller[1] = 420;
        agent.Controller[18] = 42;
        const string sql = "SELECT COUNT(*) AS N FROM OdczytySterownika WHERE WartośćK1 = 420 AND ProcentK1 = 42";
        // The chart leaves out the last reading's second, and a second can also hold the reading
        // before the change: five readings leave whole seconds of the new values, even when the
        // readings come unevenly.
        AgentFixture.WaitFor(() => agent.Count(agent.OdczytyDbPath, sql) >= 5, TimeSpan.FromSeconds(15), "readings of the new values");

        // The ping endpoint answers in plain text that begins with "Pong ".
        Assert.StartsWith("Pong ", await agent.PostText("api/test/ping", "abc"));
        Assert.Equal("Stanowisko 1", (await agent.Post("api/dashboard/get-agent-name")).GetProperty("ResultObject").GetString());

        // The dashboard tile for M01 must show the new percent, 42.
        Assert.Equal(42, (await agent.ChannelTile("M01")).GetProperty("Percent").GetInt32());

        // NumerKanalu 1 selects channel 1; the newest reading must carry both the percent and the
        // raw value written above.
        var latest = (await agent.Post("api/odczyty/get-latest-reading-for-channel", new { NumerKanalu = 1 })).GetProperty("ResultObject");
        Assert.Equal((42, 420), (latest.GetProperty("Procent").GetInt32(), latest.GetProperty("Wartosc").GetInt32()));

        // The window runs from five minutes back to one minute ahead, which covers this test's
        // readings, and is sent with Interval 1.
        var period = new { StartDate = DateTime.Now.AddMinutes(-5), EndDate = DateTime.Now.AddMinutes(1), Interval = 1 };
        var chart = (await agent.Post("api/odczyty/get-data-for-chart", period)).GetProperty("ResultObject");
        // At least one chart entry must hold ProcentK1 equal to 42; TryGetProperty skips entries
        // that lack the property.
        Assert.Contains(chart.EnumerateArray(), b => b.TryGetProperty("ProcentK1", out var k1) && k1.GetInt32() == 42);

        var csv = await agent.PostText("api/odczyty/get-export", new { DateMin = DateTime.Now.AddMinutes(-5), DateMax = DateTime.Now.AddMinutes(1) });
        // TrimEntries strips the \r of CRLF line ends, so fields compare without it.
        var lines = csv.Split('\n', StringSplitOptions.TrimEntries);
        // The first line is the sep=; hint, which tells spreadsheet programs which separator to
        // use.
        Assert.StartsWith("sep=;", lines[0]);
        // Some row must have 42 in its second field. ElementAtOrDefault returns null for short
        // rows instead of throwing.
        Assert.Contains(lines, l => l.Split(';').ElementAtOrDefault(1) == "42");
    }
}
