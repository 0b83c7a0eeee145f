/*
 * Exercises the agent's local HTTP API end to end. Each test posts through the shared
 * AgentFixture, then checks one of three things: the JSON reply, agent database rows read back
 * with Row, or bits of the controller's outputs register read through Outputs. Result unwraps
 * successful replies, and ErrorCode pulls the code from failed ones. Level and SaveLevel turn one
 * alarm level into a mutable JsonObject and write it back. One fixture instance serves every test
 * in the class, so a test that changes service mode, the password or an alarm level puts it back
 * in a finally block.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Stubs.Controller;
using Xunit;

namespace Evvitor.Agent.Tests;

/// <summary>
/// The agent's settings and outputs through its local API, against the controller
/// stand-in; every test leaves the service out of service mode with the seeded password.
/// </summary>
public class SettingsTests : IClassFixture<AgentFixture>
{
    /// <summary>
    /// Single-bit masks of the outputs register, used as Outputs &amp; mask to isolate one bit:
    /// Pump is 512, Lamp 1024 and Buzzer 2048.
    /// </summary>
    private const int Pump = 1 << 9, Lamp = 1 << 10, Buzzer = 1 << 11;

    private readonly AgentFixture agent;

    public SettingsTests(AgentFixture agent)
    {
        this.agent = agent;
    }

    /// <summary>
    /// Read afresh from the controller registers on every access, so an assertion sees the state
    /// left by the preceding API call.
    /// </summary>
    private int Outputs => agent.Controller[ControllerStandIn.OutputsRegister];

    /// <summary>
    /// When Succeeded is false, the test fails with the whole reply as its message, so the error
    /// details show; otherwise the ResultObject is returned for the caller to check.
    /// </summary>
    private static JsonElement Result(JsonElement answer)
    {
        Assert.True(answer.GetProperty("Succeeded").GetBoolean(), answer.ToString());
        return answer.GetProperty("ResultObject");
    }

    /// <summary>
    /// Only meaningful on a failed reply; GetProperty throws if the reply carries no ErrorDetails.
    /// </summary>
    private static int ErrorCode(JsonElement answer) => answer.GetProperty("ErrorDetails").GetProperty("ErrorCode").GetInt32();

    /// <summary>
    /// Single throws unless the query returns exactly one row, so each query here must match one
    /// settings row.
    /// </summary>
    private Dictionary<string, object> Row(string sql) => agent.Query(agent.AgentDbPath, sql).Single();

    [Fact]
    public async Task ServiceModeTurnsLampAndBuzzerOffAndIsReported()
    {
        // Clears both bits first, so the assertion below proves that switching service mode on is
        // what set them.
        agent.Controller[ControllerStandIn.OutputsRegister] = (ushort)(Outputs & ~(Lamp | Buzzer));
        Assert.True(Result(await agent.Post("api/configuration/set-service-mode", true, withPassword: true)).GetBoolean());
        try
        {
            Assert.Equal(Lamp | Buzzer, Outputs & (Lamp | Buzzer));
            Assert.True(Result(await agent.Post("api/service/check-service-mode")).GetBoolean());
            // TrybSerwisowy comes back from the database as a long, hence 1L rather than true.
            Assert.Equal(1L, Row("SELECT TrybSerwisowy FROM UstawieniaAgenta")["TrybSerwisowy"]);
        }
        finally
        {
            // Runs in finally so a failed assertion still leaves the shared agent out of service
            // mode; the reply's result is then false.
            Assert.False(Result(await agent.Post("api/configuration/set-service-mode", false, withPassword: true)).GetBoolean());
        }

        Assert.False(Result(await agent.Post("api/service/check-service-mode")).GetBoolean());
    }

    [Fact]
    public async Task SetPumpEndsInTheStateSentAndSwitchingOffNeedsServiceMode()
    {
        // Sending true twice checks that a repeated request still succeeds and leaves the bit set
        // rather than toggling it.
        Result(await agent.Post("api/dashboard/set-pump", true));
        Assert.Equal(Pump, Outputs & Pump);
        Result(await agent.Post("api/dashboard/set-pump", true));
        Assert.Equal(Pump, Outputs & Pump);

        // Outside service mode, switching the pump off is refused with error code -40, and the
        // pump bit stays set.
        Assert.Equal(-40, ErrorCode(await agent.Post("api/dashboard/set-pump", false)));
        Assert.Equal(Pump, Outputs & Pump);

        Result(await agent.Post("api/configuration/set-service-mode", true, withPassword: true));
        try
        {
            Result(await agent.Post("api/dashboard/set-pump", false));
            Assert.Equal(0, Outputs & Pump);
        }
        finally
        {
            Result(await agent.Post("api/configuration/set-service-mode", false, withPassword: true));
        }
    }

    [Fact]
    public async Task ChannelsSaveStoresTheChannelsAndWritesTheNewSensorChannelTypes()
    {
        // Edit is given the get route, the save route and a change to apply to the fetched object;
        // only its boolean result is checked here, and the get below confirms the values were
        // kept.
        Assert.True((await agent.Edit("api/configuration/channels-get", "api/configuration/channels-save", channels =>
        {
            channels["M03"] = true;
            channels["TermometrNumerKanalu"] = 11;
            channels["PrzeplywomierzNumerKanalu"] = 12;
        })).GetBoolean());

        var saved = Result(await agent.Post("api/configuration/channels-get"));
        Assert.True(saved.GetProperty("M03").GetBoolean());
        Assert.Equal((11, 12), (saved.GetProperty("TermometrNumerKanalu").GetInt32(), saved.GetProperty("PrzeplywomierzNumerKanalu").GetInt32()));
        // Channel settings take 8 registers per channel from SettingsStart, so channel 11's eighth
        // register is SettingsStart + 95. Its low byte must be 1 for the thermometer channel;
        // channel 12's must be 3 for the flowmeter.
        Assert.Equal(1, agent.Controller[ControllerStandIn.SettingsStart + 8 * 11 + 7] & 0xFF);
        Assert.Equal(3, agent.Controller[ControllerStandIn.SettingsStart + 8 * 12 + 7] & 0xFF);
    }

    [Fact]
    public async Task AutocalibrationStartAndStopAndClamReplacementAreStoredAndReported()
    {
        // The duration is read from the database rather than assumed, since another test in this
        // class may have saved a different value, such as 170.
        var hours = (long)Row("SELECT CzasTrwaniaAutokalibracjiWGodzinach AS H FROM UstawieniaAgenta")["H"];
        Result(await agent.Post("api/configuration/autocalibration-save", new { NumerKanalu = 2, CzyTrwaAutokalibracja = true }, withPassword: true));
        var running = Result(await agent.Post("api/configuration/autocalibration-get-for-channel", new { NumerKanalu = 2 }));
        Assert.True(running.GetProperty("CzyTrwaAutokalibracja").GetBoolean());
        // The reported start must lie within the minute before now, so it was set when the save
        // was handled.
        var start = DateTime.Parse(running.GetProperty("DataRozpoczeciaAutokalibracji").GetString());
        Assert.InRange(start, DateTime.Now.AddMinutes(-1), DateTime.Now);
        // End equals start plus the stored hours: with H of 170, the reported end must parse to
        // exactly 170 hours after the reported start.
        Assert.Equal(start.AddHours(hours), DateTime.Parse(running.GetProperty("DataZakonczeniaAutokalibracji").GetString()));
        // The dashboard tile for M02 must show the same running flag and the same end text as the
        // configuration reply.
        var tile = await agent.ChannelTile("M02");
        Assert.True(tile.GetProperty("CzyTrwaAutokalibracja").GetBoolean());
        Assert.Equal(running.GetProperty("DataZakonczeniaAutokalibracji").GetString(), tile.GetProperty("DataZakonczeniaAutokalibracji").GetString());

        Result(await agent.Post("api/configuration/autocalibration-save", new { NumerKanalu = 2, CzyTrwaAutokalibracja = false }, withPassword: true));
        var row = Row("SELECT CzyTrwaAutokalibracja, DataRozpoczęciaAutokalibracji FROM UstawieniaMałże WHERE NazwaKanału = 'M02'");
        // Stopping clears the flag to 0 and the start date to null; the two values are compared in
        // the order of the SELECT.
        Assert.Equal(new object[] { 0L, null }, row.Values);

        // A clam replacement stamps DataOstatniejWymianyOsobnika with the current time, read back
        // through the autocalibration reply.
        Result(await agent.Post("api/configuration/clam-replacement-save", new { NumerKanalu = 2 }));
        var replaced = Result(await agent.Post("api/configuration/autocalibration-get-for-channel", new { NumerKanalu = 2 }));
        Assert.InRange(DateTime.Parse(replaced.GetProperty("DataOstatniejWymianyOsobnika").GetString()), DateTime.Now.AddMinutes(-1), DateTime.Now);
    }

    [Fact]
    public async Task DataSettingsTellThePortAndTheMachine()
    {
        var data = Result(await agent.Post("api/configuration/data-settings-get"));
        Assert.Equal(agent.AgentLine, data.GetProperty("PortKomunikacyjny").GetString());
        Assert.Equal(Environment.MachineName, data.GetProperty("IdentyfikatorAgenta").GetString());
        Assert.False(string.IsNullOrEmpty(data.GetProperty("WersjaAgenta").GetString()));
    }

    [Fact]
    public async Task CloudAndLocalSettingsAreSavedAndReturned()
    {
        Assert.True((await agent.Edit("api/configuration/cloud-and-local-settings-get", "api/configuration/cloud-and-local-settings-save", settings =>
        {
            settings["LiczbaDniLokalnieTrzymanejHistorii"] = 45;
            // Three fields of different types are changed at once, so each must survive the save
            // and get; the new values stay in place for later tests.
            settings["CzasTrwaniaAutokalibracjiWGodzinach"] = 170;
            settings["TrybPracyCloud"] = false;
        })).GetBoolean());

        var saved = Result(await agent.Post("api/configuration/cloud-and-local-settings-get"));
        Assert.Equal((45, 170, false), (saved.GetProperty("LiczbaDniLokalnieTrzymanejHistorii").GetInt32(), saved.GetProperty("CzasTrwaniaAutokalibracjiWGodzinach").GetInt32(), saved.GetProperty("TrybPracyCloud").GetBoolean()));
    }

    [Fact]
    public async Task ChangeLocalPasswordChangesWhatIsConfirmed()
    {
        var mismatch = new { Password = AgentFixture.LocalPassword, NewPassword = "Nowe1", ConfirmationPassword = "Nowe2" };
        // A confirmation that differs from the new password is refused with -15, and the next call
        // still succeeds with the original password.
        Assert.Equal(-15, ErrorCode(await agent.Post("api/configuration/change-local-password", mismatch)));

        Result(await agent.Post("api/configuration/change-local-password", new { Password = AgentFixture.LocalPassword, NewPassword = "Nowe1", ConfirmationPassword = "Nowe1" }));
        try
        {
            Result(await agent.Post("api/service/confirm-local-password", "Nowe1"));
            // After the change, the old password is refused with -45, the same code that
            // ErrorsGiveTheApiErrorReply expects for a wrong Authorization header.
            Assert.Equal(-45, ErrorCode(await agent.Post("api/service/confirm-local-password", AgentFixture.LocalPassword)));
        }
        finally
        {
            // Changed back in finally so later calls that post withPassword still match; the
            // confirmation after the block checks that the restore worked.
            Result(await agent.Post("api/configuration/change-local-password", new { Password = "Nowe1", NewPassword = AgentFixture.LocalPassword, ConfirmationPassword = AgentFixture.LocalPassword }));
        }

        Result(await agent.Post("api/service/confirm-local-password", AgentFixture.LocalPassword));
    }

    /// <summary>
    /// JsonNode.Parse of the raw text gives a mutable JsonObject, which JsonElement is not, so a
    /// test can edit fields and post the object back; Single throws unless exactly one level has
    /// that Stopien.
    /// </summary>
    private async Task<JsonObject> Level(string kind, int level) =>
        JsonNode.Parse(Result(await agent.Post($"api/alarms-configuration/{kind}-settings-get")).GetRawText())!.AsArray()
            .Single(l => (int)l!["Stopien"] == level)!.AsObject();

    /// <summary>
    /// Alarm level saves are posted with the password, and the reply's result must be true.
    /// </summary>
    private async Task SaveLevel(string kind, JsonObject settings) =>
        Assert.True(Result(await agent.Post($"api/alarms-configuration/{kind}-settings-save", settings, withPassword: true)).GetBoolean());

    [Fact]
    public async Task AlarmSettingsAreSavedAndReturned()
    {
        // The close alarm settings list holds 4 levels.
        Assert.Equal(4, Result(await agent.Post("api/alarms-configuration/close-settings-get")).GetArrayLength());
        var close = await Level("close", 3);
        close["LiczbaMalzy"] = 6;
        close["CzasZamkniecia"] = 9;
        await SaveLevel("close", close);
        // Each field is read through a fresh Level call, so both values come from the service
        // after the save, not from the edited object.
        Assert.Equal((6, 9), ((int)(await Level("close", 3))["LiczbaMalzy"], (int)(await Level("close", 3))["CzasZamkniecia"]));

        var death = await Level("death", 3);
        death["CzasOdpiecia"] = 7;
        death["ProgOtwarcia"] = 110;
        await SaveLevel("death", death);
        Assert.Equal((7, 110), ((int)(await Level("death", 3))["CzasOdpiecia"], (int)(await Level("death", 3))["ProgOtwarcia"]));

        Assert.True((await agent.Edit("api/alarms-configuration/other-settings-get", "api/alarms-configuration/other-settings-save", other => other["KomunikacjaSBMOpóźnienieAlarmu"] = 6)).GetBoolean());
        Assert.Equal(6, Result(await agent.Post("api/alarms-configuration/other-settings-get")).GetProperty("KomunikacjaSBMOpóźnienieAlarmu").GetInt32());
    }

    // A running level alarm (closing: M01 at 0 %; death: M01 and M02 opened 2 s apart) signals
    // with what its level's settings say at each save.
    [Theory]
    [InlineData("close", "Alarm - zamknięcie małży. Stopień: 1, START", 0)]
    [InlineData("death", "Alarm obumarcia małży. Stopień: 1, START", 120)]
    public async Task LampAndBuzzerFollowTheSavedSettingsOfARunningAlarm(string kind, string start, int percent)
    {
        // Both channels are switched on so that readings on M01 and M02 count towards the level's
        // LiczbaMalzy of 1.
        await agent.Edit("api/configuration/channels-get", "api/configuration/channels-save", channels =>
        {
            channels["M01"] = true;
            channels["M02"] = true;
        });
        var level = await Level(kind, 1);
        level["CzyWlaczony"] = true;
        level["CzySygnalizacjaLampa"] = false;
        level["CzySygnalizacjaDzwiek"] = false;
        level["LiczbaMalzy"] = 1;
        // The close and death levels keep this time under different field names, so the name is
        // picked by kind and set to 0.
        level[kind == "close" ? "CzasUtrzymaniaZamknietych" : "CzasOdpiecia"] = 0;
        await SaveLevel(kind, level);
        // START events are counted before the readings change, so the wait below needs a new event
        // and an earlier alarm cannot satisfy it.
        var starts = agent.Events(start);
        try
        {
            agent.Controller[18] = (ushort)percent;
            // The two-second gap between the registers serves the death case; in the close case
            // both registers simply get 0.
            Thread.Sleep(2000);
            agent.Controller[19] = (ushort)percent;
            AgentFixture.WaitFor(() => agent.Events(start) > starts, TimeSpan.FromSeconds(10), "the alarm");
            // With both signalling flags false, both bits are set while the alarm runs.
            Assert.Equal(Lamp | Buzzer, Outputs & (Lamp | Buzzer));

            level["CzySygnalizacjaLampa"] = true;
            await SaveLevel(kind, level);
            // Turning lamp signalling on clears only the Lamp bit; the assertion follows the save
            // with no wait, so the change must already be applied when the save replies.
            Assert.Equal(Buzzer, Outputs & (Lamp | Buzzer));

            level["CzySygnalizacjaLampa"] = false;
            level["CzySygnalizacjaDzwiek"] = true;
            await SaveLevel(kind, level);
            Assert.Equal(Lamp, Outputs & (Lamp | Buzzer));
        }
        finally
        {
            // Disabling the level and resetting both registers in finally keeps the alarm from
            // carrying into later tests; the wait after the block then needs both bits set again
            // within 10 s.
            level["CzyWlaczony"] = false;
            await SaveLevel(kind, level);
            agent.Controller[18] = 50;
            agent.Controller[19] = 55;
        }

        AgentFixture.WaitFor(() => (Outputs & (Lamp | Buzzer)) == (Lamp | Buzzer), TimeSpan.FromSeconds(10), "lamp and buzzer off");
    }

    [Fact]
    public async Task NotificationSettingsAreSavedAndReturned()
    {
        var profile = new { Rodzaj = 1, Stopien = 2, CzyPowiadomieniaSMS = true, CzyPowiadomieniaEmail = false, NumeryTelefonow = new[] { "500100200" }, AdresyEmail = Array.Empty<string>() };
        // notifications-save takes an array of profiles and must return true; the profile is then
        // picked back out by its Stopien of 2.
        Assert.True(Result(await agent.Post("api/settings/notifications-save", new[] { profile })).GetBoolean());

        var saved = Result(await agent.Post("api/settings/notifications-get")).EnumerateArray().Single(p => p.GetProperty("Stopien").GetInt32() == 2);
        Assert.Equal("500100200", saved.GetProperty("NumeryTelefonow").EnumerateArray().Single().GetString());
        Assert.True(saved.GetProperty("CzyPowiadomieniaSMS").GetBoolean());
    }

    [Theory]
    [InlineData("api/configuration/channels-save", "{}", -45)]
    [InlineData("api/configuration/autocalibration-save", "{\"NumerKanalu\":2,\"CzyTrwaAutokalibracja\":true}", -45)]
    [InlineData("api/zdarzenia/get-page", "", -39)]
    [InlineData("api/odczyty/get-latest-reading-for-channel", "{\"NumerKanalu\":17}", -18)]
    public async Task ErrorsGiveTheApiErrorReply(string path, string body, int apiError)
    {
        // Every case sends the wrong Authorization value. The first two routes fail on it with
        // -45, get-page with an empty body gives -39, and channel 17 gives -18; all come back as
        // HTTP 400 with the usual reply shape.
        using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json") };
        request.Headers.TryAddWithoutValidation("Authorization", "Zle-haslo");
        using var response = await agent.Http.SendAsync(request);

        Assert.Equal(System.Net.HttpStatusCode.BadRequest, response.StatusCode);
        var answer = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        Assert.False(answer.GetProperty("Succeeded").GetBoolean());
        Assert.Equal(apiError, ErrorCode(answer));
    }
}
