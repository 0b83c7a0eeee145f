/*
 * Tests the agent's alarms end to end. Each test reads the newest event id, saves channel and
 * alarm settings through the local API, and drives inputs by writing ControllerStandIn registers.
 * It then waits for the matching event rows, the newest Alarmy record of that kind and level, and
 * the lamp and buzzer bits. Its finally block restores inputs and settings, because the agent is
 * shared across the class. AlarmTestsBase holds the helpers both test classes use.
 * CloudLinkAlarmTests gets an agent of its own, whose cloud URL points at a port where nothing
 * listens until the test starts a server there.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Stubs.Controller;
using Xunit;

namespace Evvitor.Agent.Tests;

/// <summary>
/// The agent's alarms and their events, through the service process against the
/// controller stand-in: settings through the local API, inputs on the stand-in's registers, what
/// the controller is told in its outputs register (52: lamp bit 10, buzzer bit 11, on at 0).
/// </summary>
public class AlarmsTests : AlarmTestsBase, IClassFixture<AgentFixture>
{
    public AlarmsTests(AgentFixture agent) : base(agent)
    {
    }

    [Fact]
    public async Task ClosingAlarmLevelsStartAndEndWithTheirRecordEventsLampAndBuzzer()
    {
        // Events are searched only above this id, so rows left by earlier tests on the shared
        // agent never satisfy the waits.
        var since = LastEventId();
        // All eight channels are switched on, so closing M01 and M02 counts toward the levels.
        await Channels(c => { for (var k = 1; k <= 8; k++) c[$"M0{k}"] = true; });
        // Level 1 needs one closed mussel and lights the lamp; level 2 needs two and sounds the
        // buzzer. This ties each output to exactly one level.
        await agent.Save("api/alarms-configuration/close-settings-save", Closing(1, liczbaMalzy: 1, lampa: true, dzwiek: false));
        await agent.Save("api/alarms-configuration/close-settings-save", Closing(2, liczbaMalzy: 2, lampa: false, dzwiek: true));
        try
        {
            // Register 18 is M01's percent (17 + 1); setting it to 0 closes M01, which is enough
            // for level 1.
            agent.Controller[18] = 0;
            WaitForEvent(since, 6, "Alarm - zamknięcie małży. Stopień: 1, START");
            // Exactly one closing event of kind 4 for M01 may appear since the test began.
            Assert.Equal(1, agent.Events("Zamknięcie małży w kanale: M01", since, 4));
            WaitForAlarm(1, 1, on: true);
            // The lamp bit must drop to 0, meaning on, while the buzzer bit stays 1, because level
            // 1 leaves the buzzer off.
            AgentFixture.WaitFor(() => !Bit(Lamp), Timeout, "the lamp on");
            Assert.True(Bit(Buzzer));
            // One closed mussel is below level 2's count of two, so level 2 has not started.
            Assert.Equal(0, agent.Events("Alarm - zamknięcie małży. Stopień: 2, START", since, 6));

            // Register 19 is M02's percent. With M01 and M02 both at 0, two mussels are closed,
            // which reaches level 2.
            agent.Controller[19] = 0;
            WaitForEvent(since, 6, "Alarm - zamknięcie małży. Stopień: 2, START");
            AgentFixture.WaitFor(() => !Bit(Buzzer), Timeout, "the buzzer on");

            // Setting M02 to 50 reopens it and leaves one closed mussel. Level 2 ends while level
            // 1 stays on, so the buzzer goes off and the lamp stays lit.
            agent.Controller[19] = 50;
            WaitForEvent(since, 6, "Alarm - zamknięcie małży. Stopień: 2, STOP");
            WaitForAlarm(1, 2, on: false);
            AgentFixture.WaitFor(() => Bit(Buzzer), Timeout, "the buzzer off");
            Assert.False(Bit(Lamp));

            // Reopening M01 as well leaves no closed mussel, which ends level 1 and turns the lamp
            // off.
            agent.Controller[18] = 50;
            WaitForEvent(since, 6, "Alarm - zamknięcie małży. Stopień: 1, STOP");
            WaitForAlarm(1, 1, on: false);
            AgentFixture.WaitFor(() => Bit(Lamp), Timeout, "the lamp off");
        }
        finally
        {
            // Restores M01 and M02 to percents above 0 and switches both levels off, whether or
            // not the test got this far.
            agent.Controller[18] = 50;
            agent.Controller[19] = 55;
            await agent.Save("api/alarms-configuration/close-settings-save", Closing(1, 1, false, false, on: false));
            await agent.Save("api/alarms-configuration/close-settings-save", Closing(2, 2, false, false, on: false));
        }
    }

    [Fact]
    public async Task DeathAlarmStartsWhenMusselsOpenApartAndEndsWithItsLevelsLampAndBuzzer()
    {
        var since = LastEventId();
        await Channels(c => { for (var k = 1; k <= 8; k++) c[$"M0{k}"] = true; });
        // Death level 3 uses both lamp and buzzer. Death also sets two mussels and an open
        // threshold of 100.
        await agent.Save("api/alarms-configuration/death-settings-save", Death(3, lampa: true, dzwiek: true));
        try
        {
            // Register 20 is M03's percent. 120 is above the threshold of 100, so M03 is recorded
            // as opened (event kind 3).
            agent.Controller[20] = 120;
            WaitForEvent(since, 3, "Otwarcie małży w kanale: M03");
            // To start, the open times must differ by more than CzasOdpięcia (0 minutes).
            Thread.Sleep(2000);
            // M04 opens second, giving two opened mussels, which is the count Death asks for, so
            // level 3 starts.
            agent.Controller[21] = 120;
            WaitForEvent(since, 6, "Alarm obumarcia małży. Stopień: 3, START");
            WaitForAlarm(2, 3, on: true);
            AgentFixture.WaitFor(() => !Bit(Lamp) && !Bit(Buzzer), Timeout, "the lamp and buzzer on");

            // M03 at 50 is below the threshold, leaving one opened mussel, so the alarm stops and
            // both outputs go off.
            agent.Controller[20] = 50;
            WaitForEvent(since, 6, "Alarm obumarcia małży. Stopień: 3, STOP");
            WaitForAlarm(2, 3, on: false);
            AgentFixture.WaitFor(() => Bit(Lamp) && Bit(Buzzer), Timeout, "the lamp and buzzer off");
        }
        finally
        {
            // Restores percents below the threshold of 100 and switches the level off.
            agent.Controller[20] = 60;
            agent.Controller[21] = 65;
            await agent.Save("api/alarms-configuration/death-settings-save", Death(3, false, false, on: false));
        }
    }

    [Fact]
    public async Task TemperatureAndFlowOutsideTheirLimitsGiveValueAlarmsUntilBackInside()
    {
        var since = LastEventId();
        // The thermometer goes on input 9, with raw 0 to 1000 mapped to 0 to 100 °C. The flow
        // meter goes on input 10, at one litre per pulse.
        await Channels(c =>
        {
            c["TermometrNumerKanalu"] = 9;
            c["TemperaturaPunktNiskiWartoscSurowa"] = 0;
            c["TemperaturaPunktNiskiStopnieCelsjusza"] = 0;
            c["TemperaturaPunktWysokiWartoscSurowa"] = 1000;
            c["TemperaturaPunktWysokiStopnieCelsjusza"] = 100;
            c["PrzeplywomierzNumerKanalu"] = 10;
            c["PrzepływomierzLitryNaImpuls"] = 1;
        });
        // The limits are 5 to 25 °C and 10 to 50 L.
        await OtherSettings(o =>
        {
            o["TemperaturaPozaSkalaTemperaturaMinimalna"] = 5;
            o["TemperaturaPozaSkalaTemperaturaMaksymalna"] = 25;
            o["PrzeplywPozaZakresemParametrowPrzeplywMinimalny"] = 10;
            o["PrzeplywPozaZakresemParametrowPrzeplywMaksymalny"] = 50;
        });
        try
        {
            // Raw 300 gives 30 °C, above 25, and 100 pulses give 100 L, above 50, so both value
            // alarms start (kinds 3 and 4).
            agent.Controller[9] = 300;
            agent.Controller[10] = 100;
            WaitForEvent(since, 15, "Temperatura poza skalą.");
            WaitForEvent(since, 17, "Przepływ poza skalą.");
            // These alarms have no level; WaitForAlarm matches null as 0.
            WaitForAlarm(3, null, on: true);
            WaitForAlarm(4, null, on: true);

            // Raw 200 is 20 °C, back inside the limits, while 5 L is now below the 10 L minimum.
            // The temperature alarm ends and the flow alarm stays on.
            agent.Controller[9] = 200;
            agent.Controller[10] = 5;
            WaitForEvent(since, 16, "Temperatura w normie.");
            WaitForAlarm(3, null, on: false);
            // Moving from above the flow range to below it is not a return to normal, so no
            // flow-normal event of kind 18 appears yet.
            Assert.Equal(0, agent.Events("Przepływ w normie.", since, 18));

            // 20 L lies inside 10 to 50, so the flow alarm ends.
            agent.Controller[10] = 20;
            WaitForEvent(since, 18, "Przepływ w normie.");
            WaitForAlarm(4, null, on: false);

            // Both dates of the newest temperature alarm are set now that it has ended. They are
            // formatted below the way the export writes them.
            var alarm = agent.Query(agent.AgentDbPath, "SELECT DataRozpoczęcia, DataZakończenia FROM Alarmy WHERE RodzajAlarmu = 3 ORDER BY Id DESC LIMIT 1")[0];
            var csv = await Export("api/alarmy/get-export", "alarmy.csv");
            Assert.StartsWith("sep=;\r\nData rozpoczecia; Data zakonczenia; Rodzaj; Stopien;", csv);
            // An export row is start;end;kind text;empty level, and the kind text is written
            // without Polish letters.
            Assert.Contains($"{DateTime.Parse((string)alarm["DataRozpoczęcia"]):dd-MM-yyyy HH:mm:ss};{DateTime.Parse((string)alarm["DataZakończenia"]):dd-MM-yyyy HH:mm:ss};temperatura poza skala;;", csv);
            Assert.Contains(";przeplyw poza zakresem parametrow;;", csv);
        }
        finally
        {
            // Restores values inside the limits, then clears both maxima to null.
            agent.Controller[9] = 200;
            agent.Controller[10] = 20;
            await OtherSettings(o =>
            {
                o["TemperaturaPozaSkalaTemperaturaMaksymalna"] = null;
                o["PrzeplywPozaZakresemParametrowPrzeplywMaksymalny"] = null;
            });
        }
    }

    [Fact]
    public async Task LidsAndPumpGiveStateAlarmsAndEventsBothWays()
    {
        var since = LastEventId();
        // The front lid sensor goes on input 1, the back lid sensor on input 2, and the pump
        // sensor on input 9.
        await Channels(c =>
        {
            c["CzujnikOtwarciaPokrywyPrzodNumerKanalu"] = 1;
            c["CzujnikOtwarciaPokrywyTylNumerKanalu"] = 2;
            c["CzujnikPompyNumerKanalu"] = 9;
        });
        // Turns on the reed switch for both lids and marks the pump as connected, so these inputs
        // raise the alarms expected below.
        await OtherSettings(o =>
        {
            o["OtwarciePokrywyCzyKontaktron"] = true;
            o["OtwarciePokrywyTylneCzyKontaktron"] = true;
            o["PompaCzyPodłączona"] = true;
        });
        try
        {
            // Register 51 holds the digital inputs: bit 0 is input 1 (front lid) and bit 1 is
            // input 2 (back lid). 0b01 opens the front lid.
            agent.Controller[51] = 0b01;
            WaitForEvent(since, 11, "Otwarcie pokrywy przedniej.");
            // Each lid change writes two events of the same kind, 11 for opened and 12 for closed,
            // under two different descriptions.
            WaitForEvent(since, 11, "Otwarcie pokrywy (przód).");
            WaitForAlarm(6, null, on: true);
            // One write of 0b10 both closes the front lid and opens the back one, so all four
            // events and both alarm changes are expected from it.
            agent.Controller[51] = 0b10;
            WaitForEvent(since, 12, "Zamknięcie pokrywy przedniej.");
            WaitForEvent(since, 12, "Zamknięcie pokrywy (przód).");
            WaitForEvent(since, 11, "Otwarcie pokrywy tylnej.");
            WaitForEvent(since, 11, "Otwarcie pokrywy (tył).");
            WaitForAlarm(6, null, on: false);
            WaitForAlarm(7, null, on: true);
            agent.Controller[51] = 0;
            WaitForEvent(since, 12, "Zamknięcie pokrywy tylnej.");
            WaitForEvent(since, 12, "Zamknięcie pokrywy (tył).");
            WaitForAlarm(7, null, on: false);

            // Sets bit 9 of the outputs register, where the pump sensor on input 9 is read. A set
            // bit means the pump is off (event 20, alarm 8), and |= keeps the lamp and buzzer
            // bits.
            agent.Controller[ControllerStandIn.OutputsRegister] |= 1 << 9;
            WaitForEvent(since, 20, "Wyłączenie pompy.");
            WaitForAlarm(8, null, on: true);
            // ~ on an int yields a negative value, hence the unchecked cast to ushort. The cleared
            // bit reads as the pump on (event 19).
            agent.Controller[ControllerStandIn.OutputsRegister] &= unchecked((ushort)~(1 << 9));
            WaitForEvent(since, 19, "Włączenie pompy.");
            WaitForAlarm(8, null, on: false);
        }
        finally
        {
            // Restores all inputs to 0, which closes both lids, then switches the lid and pump
            // settings off.
            agent.Controller[51] = 0;
            await OtherSettings(o =>
            {
                o["OtwarciePokrywyCzyKontaktron"] = false;
                o["OtwarciePokrywyTylneCzyKontaktron"] = false;
                o["PompaCzyPodłączona"] = false;
            });
        }
    }

    [Fact]
    public void ALostControllerLineGivesTheLinkAlarmAndItsEventsUntilTheLineIsBack()
    {
        // Two tries at opening the line per read instead of ten, so a failed read takes about 2 s.
        agent.SetSetting("ConnectRetryCountBeforeFailure", 2);
        var since = LastEventId();
        // Cuts the line to the controller. The finally block restores it even if the waits time
        // out.
        agent.StopLine();
        try
        {
            // Lost communication writes event kind 1 and opens alarm kind 5.
            WaitForEvent(since, 1, "Brak komunikacji ze sterownikiem.");
            WaitForAlarm(5, null, on: true);
        }
        finally
        {
            agent.StartLine();
        }

        // Kind 23 marks communication regained, and the alarm record then gets its end.
        WaitForEvent(since, 23, "Uzyskano komunikację ze sterownikiem.");
        WaitForAlarm(5, null, on: false);
    }

    [Fact]
    public async Task EventsComeNewestFirstInPagesAndInTheExport()
    {
        // M07 is first switched off and confirmed in StanMalzy, so switching it on afterwards is a
        // real change that writes an event.
        await Channels(c => c["M07"] = false);
        AgentFixture.WaitFor(() => agent.Query(agent.AgentDbPath, "SELECT AktualnyStan FROM StanMalzy WHERE IndexKanalu = 7 AND AktualnyStan = 0").Count == 1, Timeout, "M07 off");
        // The id is taken after that setup, so the on event (kind 21) and off event (kind 13)
        // below belong to this test.
        var since = LastEventId();
        await Channels(c => c["M07"] = true);
        WaitForEvent(since, 21, "Włączenie kanału: M07");
        await Channels(c => c["M07"] = false);
        WaitForEvent(since, 13, "Wyłączenie kanału: M07");

        // take 2 with skip 0 is page 1. Count must equal the total number of rows in Zdarzenia,
        // not the page size.
        var page = (await agent.Post("api/zdarzenia/get-page", new { take = 2, skip = 0 })).GetProperty("ResultObject");
        var count = agent.Count(agent.AgentDbPath, "SELECT COUNT(*) AS N FROM Zdarzenia");
        Assert.Equal(count, page.GetProperty("Count").GetInt64());
        Assert.Equal(1, page.GetProperty("PageNumber").GetInt32());
        var rows = page.GetProperty("Rows").EnumerateArray().ToList();
        Assert.Equal(2, rows.Count);
        // Rows come newest first, so the off event, written last, heads the page.
        Assert.Equal("Wyłączenie kanału: M07", rows[0].GetProperty("Opis").GetString());
        // skip 1 with take 1 is page 2 (1 / 1 + 1). Its only row must equal the second row of the
        // first page.
        var second = (await agent.Post("api/zdarzenia/get-page", new { take = 1, skip = 1 })).GetProperty("ResultObject");
        Assert.Equal(2, second.GetProperty("PageNumber").GetInt32());
        Assert.Equal(rows[1].GetRawText(), second.GetProperty("Rows")[0].GetRawText());

        // The export names these events' type Informacja and writes kinds and descriptions without
        // Polish letters.
        var csv = await Export("api/zdarzenia/get-export", "zdarzenia.csv");
        Assert.StartsWith("sep=;\r\nData; Typ; Zdarzenie; Opis;", csv);
        Assert.Contains(";Informacja;wlaczenie kanalu;Wlaczenie kanalu: M07;", csv);
        Assert.Contains(";Informacja;wylaczenie kanalu;Wylaczenie kanalu: M07;", csv);

        // With no dates the whole log is exported.
        using var open = await agent.Http.PostAsJsonAsync("api/zdarzenia/get-export", new { });
        // The export posted with an empty object must still hold M07's off event.
        Assert.Contains(";Informacja;wylaczenie kanalu;Wylaczenie kanalu: M07;", await open.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Builds the body for close-settings-save with program signalling always on. Passing on: false
    /// is how the finally blocks switch a level off again.
    /// </summary>
    private static object Closing(byte stopien, int liczbaMalzy, bool lampa, bool dzwiek, bool on = true) => new
    {
        Stopien = stopien,
        CzyWlaczony = on,
        CzySygnalizacjaProgram = true,
        CzySygnalizacjaDzwiek = dzwiek,
        CzySygnalizacjaLampa = lampa,
        LiczbaMalzy = liczbaMalzy,
        CzasZamkniecia = 1,
        CzasUtrzymaniaZamknietych = 0,
    };

    /// <summary>
    /// Builds the body for death-settings-save: two opened mussels, CzasOdpiecia 0 and an open
    /// threshold of 100. The tests' 120 and 50 percents fall on either side of that threshold.
    /// </summary>
    private static object Death(byte stopien, bool lampa, bool dzwiek, bool on = true) => new
    {
        Stopien = stopien,
        CzyWlaczony = on,
        CzySygnalizacjaProgram = true,
        CzySygnalizacjaDzwiek = dzwiek,
        CzySygnalizacjaLampa = lampa,
        LiczbaMalzy = 2,
        CzasOdpiecia = 0,
        ProgOtwarcia = 100,
    };

    /// <summary>An export of the last hour, as the desktop program asks for it.</summary>
    private async Task<string> Export(string path, string fileName)
    {
        // The window runs from an hour back to a minute ahead, so rows written seconds ago fall
        // inside it.
        using var response = await agent.Http.PostAsJsonAsync(path, new { DateMin = DateTime.Now.AddHours(-1), DateMax = DateTime.Now.AddMinutes(1) });
        // The file name is read from the Content-Disposition header; when the header is absent it
        // is null and the check fails.
        Assert.Equal(fileName, response.Content.Headers.ContentDisposition?.FileName);
        return await response.Content.ReadAsStringAsync();
    }
}

/// <summary>
/// The cloud-link alarm, with an agent of its own whose cloud is the cloud stand-in (stubs/Cloud),
/// started only once the agent runs, so the agent starts as not connected; the stand-in's
/// settings win the first sync on a fresh database, so this agent is kept apart from the rest.
/// </summary>
public class CloudLinkAlarmTests : AlarmTestsBase, IClassFixture<CloudLinkAlarmTests.CloudFixture>
{
    /// <summary>
    /// Holds the same instance as the base class's agent, but typed so the test can reach
    /// CloudPort.
    /// </summary>
    private readonly CloudFixture cloud;

    public CloudLinkAlarmTests(CloudFixture agent) : base(agent)
    {
        cloud = agent;
    }

    [Fact]
    public async Task TheCloudLinkAlarmStartsWhileTheCloudIsAwayAndEndsWhenItAnswers()
    {
        var since = LastEventId();
        // Turns on the program-side cloud link alarm with a delay of 1, while nothing listens on
        // CloudPort yet.
        await OtherSettings(o =>
        {
            o["PołączenieCloudProgram"] = true;
            o["PołączenieCloudOpóźnienieAlarmu"] = 1;
        });
        // While no server answers, the agent writes event kind 2 and opens alarm kind 9.
        WaitForEvent(since, 2, "Brak komunikacji z Chmurą.");
        WaitForAlarm(9, null, on: true);

        // Starts the server on the port the agent was configured with. The using statement
        // disposes it when the test ends, which stops it.
        using var server = new CloudStandIn("agent", "secret", cloud.CloudPort);
        // Kind 14 is written twice: once for the server connection and once for cloud
        // communication being back.
        WaitForEvent(since, 14, "Nawiązano połączenie z serwerem.");
        WaitForEvent(since, 14, "Uzyskano komunikację z Chmurą.");
        WaitForAlarm(9, null, on: false);
    }

    public class CloudFixture : AgentFixture
    {
        public int CloudPort { get; private set; }

        protected override void Configure()
        {
            // Only a free port is picked here; nothing is started on it. The client id and secret
            // match the CloudStandIn the test starts later.
            CloudPort = FreePort();
            SetSetting("CloudUrl", $"http://127.0.0.1:{CloudPort}");
            SetSetting("CloudClientId", "agent");
            SetSetting("CloudClientSecret", "secret");
            SetSetting("ConfigRefreshInterval", 1);
        }
    }
}

/// <summary>Settings through the local API and what the agent stored, for the alarm tests.</summary>
public abstract class AlarmTestsBase
{
    /// <summary>
    /// Bit numbers in the outputs register; a bit at 1 means that output is off.
    /// </summary>
    protected const int Lamp = 10;
    protected const int Buzzer = 11;
    /// <summary>
    /// Every wait in the alarm tests allows 15 s.
    /// </summary>
    protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
    protected readonly AgentFixture agent;

    protected AlarmTestsBase(AgentFixture agent)
    {
        this.agent = agent;
    }

    /// <summary>Saves the channel settings as read, with the given changes.</summary>
    protected Task Channels(Action<JsonObject> change) => agent.Edit("api/configuration/channels-get", "api/configuration/channels-save", change);

    /// <summary>Saves the other alarms' settings as read, with the given changes.</summary>
    protected Task OtherSettings(Action<JsonObject> change) => agent.Edit("api/alarms-configuration/other-settings-get", "api/alarms-configuration/other-settings-save", change);

    /// <summary>
    /// Returns true when the bit is 1, which means the output is off, so tests write !Bit(...) for
    /// on. &gt;&gt; binds tighter than &amp;, so the shift happens before the mask.
    /// </summary>
    protected bool Bit(int bit) => (agent.Controller[ControllerStandIn.OutputsRegister] >> bit & 1) == 1;

    /// <summary>
    /// IFNULL gives 0 on an empty Zdarzenia table, so later searches above that id see every event.
    /// </summary>
    protected long LastEventId() => agent.Count(agent.AgentDbPath, "SELECT IFNULL(MAX(Id), 0) AS N FROM Zdarzenia");

    /// <summary>
    /// Waits until agent.Events finds an event of that kind and description after since.
    /// </summary>
    protected void WaitForEvent(long since, int rodzaj, string opis) =>
        AgentFixture.WaitFor(() => agent.Events(opis, since, rodzaj) > 0, Timeout, $"the event {rodzaj} '{opis}'");

    /// <summary>Waits until the latest record of that alarm is on (no end) or ended.</summary>
    protected void WaitForAlarm(int rodzaj, int? stopien, bool on) => AgentFixture.WaitFor(() =>
    {
        // Only the newest record of that kind and level is checked. IFNULL turns a missing level
        // into 0, so a null stopien matches alarms without levels.
        var rows = agent.Query(agent.AgentDbPath, "SELECT StanAlarmu, DataZakończenia FROM Alarmy WHERE RodzajAlarmu = $p0 AND IFNULL(StopienAlarmu, 0) = $p1 ORDER BY Id DESC LIMIT 1", rodzaj, stopien ?? 0);
        // On means StanAlarmu 1 with no end date; ended means StanAlarmu 0 with an end date. Any
        // other combination keeps the wait going.
        return rows.Count == 1 && (long)rows[0]["StanAlarmu"] == (on ? 1 : 0) && (rows[0]["DataZakończenia"] == null) == on;
    }, Timeout, $"alarm {rodzaj}/{stopien} {(on ? "on" : "ended")}");
}
