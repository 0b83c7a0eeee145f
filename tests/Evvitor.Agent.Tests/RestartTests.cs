using Microsoft.Data.Sqlite;
using Stubs.Controller;
using Xunit;

namespace Evvitor.Agent.Tests;

/// <summary>
/// Jobs seen at the service's start, each with a stop and a start of its own.
/// </summary>
public class RestartTests : IClassFixture<AgentFixture>
{
    private readonly AgentFixture agent;

    public RestartTests(AgentFixture agent)
    {
        this.agent = agent;
    }

    internal static void Execute(string database, string sql, params object[] values)
    {
        using var connection = new SqliteConnection($"Data Source={database};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        for (var i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue($"$p{i}", values[i]);
        }

        Assert.Equal(1, command.ExecuteNonQuery());
    }

    // Autocalibration's window is whole hours and is checked at start and every 5 minutes: a
    // calibration started through the API has its window moved into the past, and readings of
    // that window stored, while the service is stopped; the start that follows ends it. A channel
    // before it, calibrating past its end with no start date, is left waiting and stops no other.
    [Fact]
    public async Task AfterItsWindowTheChannelsCalibrationHoldsTheWindowsRawMinAndMax()
    {
        Assert.True((await agent.Post("api/configuration/autocalibration-save", new { NumerKanalu = 2, CzyTrwaAutokalibracja = true }, withPassword: true)).GetProperty("Succeeded").GetBoolean());
        Assert.Equal(0, agent.Stop());

        var start = DateTime.Now.AddHours(-2);
        Execute(agent.AgentDbPath, "UPDATE UstawieniaMałże SET CzyTrwaAutokalibracja = 1, DataRozpoczęciaAutokalibracji = NULL, DataZakończeniaAutokalibracji = $p0 WHERE NazwaKanału = 'M01'", start);
        Execute(agent.AgentDbPath, "UPDATE UstawieniaMałże SET DataRozpoczęciaAutokalibracji = $p0, DataZakończeniaAutokalibracji = $p1 WHERE NazwaKanału = 'M02'", start, start.AddHours(1));
        // The first and last readings fall outside the window.
        foreach (var (minutes, raw) in new[] { (-5, 950), (10, 450), (20, 300), (30, 700), (50, 500), (65, 50) })
        {
            Execute(agent.OdczytyDbPath, "INSERT INTO OdczytySterownika (Data, WartośćK2, ProcentK2, IsSentToServer) VALUES ($p0, $p1, 50, 0)", start.AddMinutes(minutes).ToUniversalTime().Ticks, raw);
        }

        agent.Start();
        AgentFixture.WaitFor(() => agent.Controller[ControllerStandIn.SettingsStart + 16 + 4] == 700 && agent.Controller[ControllerStandIn.SettingsStart + 16 + 5] == 300, TimeSpan.FromSeconds(10), "ZMAX and ZMIN of channel 2");

        const string sql = "SELECT CzyTrwaAutokalibracja, WartośćDlaZeraProcent, WartośćDlaStuProcent, DataZakończeniaOstatniejAutokalibracji FROM UstawieniaMałże WHERE NazwaKanału = 'M02'";
        AgentFixture.WaitFor(() => (long)agent.Query(agent.AgentDbPath, sql).Single()["CzyTrwaAutokalibracja"] == 0, TimeSpan.FromSeconds(5), "the stored calibration");
        var row = agent.Query(agent.AgentDbPath, sql).Single();
        Assert.Equal(new[] { 300L, 700L }, new[] { (long)row["WartośćDlaZeraProcent"], (long)row["WartośćDlaStuProcent"] }.Order());
        Assert.NotNull(row["DataZakończeniaOstatniejAutokalibracji"]);
    }

    // A channel whose settings can't be read at start is left as it is (the service used to end
    // there), and readings go on once the controller answers.
    [Fact]
    public void StartWhileTheControllerIsSilentRunsAndReadsOnceItAnswers()
    {
        Assert.Equal(0, agent.Stop());
        agent.StopController();
        try
        {
            agent.Start();
        }
        finally
        {
            agent.StartController();
        }

        agent.Controller[1] = 777;
        AgentFixture.WaitFor(() => agent.Query(agent.OdczytyDbPath, "SELECT Id FROM OdczytySterownika WHERE WartośćK1 = 777").Count > 0, TimeSpan.FromSeconds(15), "a reading");
    }

    // With ReversePumpPinState the pump pin (bit 9 of the outputs) is on while low: switching the
    // pump off drives it high.
    [Fact]
    public async Task WithTheReversedPumpPinSwitchingThePumpOffDrivesItsPinHigh()
    {
        Assert.Equal(0, agent.Stop());
        agent.SetSetting("ReversePumpPinState", 1);
        try
        {
            agent.Start();
            Assert.True((await agent.Post("api/configuration/set-service-mode", true, withPassword: true)).GetProperty("Succeeded").GetBoolean());
            Assert.True((await agent.Post("api/dashboard/set-pump", false)).GetProperty("Succeeded").GetBoolean());
            Assert.Equal(1 << 9, agent.Controller[ControllerStandIn.OutputsRegister] & (1 << 9));
        }
        finally
        {
            await agent.Post("api/configuration/set-service-mode", false, withPassword: true);
            Assert.Equal(0, agent.Stop());
            agent.SetSetting("ReversePumpPinState", 0);
            agent.Start();
        }
    }
}
