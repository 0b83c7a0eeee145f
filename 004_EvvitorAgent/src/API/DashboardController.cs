/*
 * Serves the dashboard endpoints: one builds the full dashboard view, one returns the agent's
 * display name, and one switches the pump. Get takes the alarms flagged IsAlarm from the system
 * state and numbers them. It keeps only those whose alarm settings enable program signalling, and
 * keeps none in service mode. A local function turns each dashboard item type into an item from
 * that filtered list, the latest stored reading and the agent settings. It then appends one chart
 * item and one item per channel. Every action reads shared agent state through _agent and sends
 * any exception to HandleApiException.
 */
using Microsoft.AspNetCore.Mvc;
using Evvitor.Agent.Alarms;
using Evvitor.Agent.DAL.Model;
using Evvitor.Agent.Logging;
using Evvitor.Agent.State;
using Evvitor.Controller;
using Evvitor.Enums;
using Evvitor.Model;
using Obrovio.Common;
using UstawieniaAgenta = Evvitor.Model.UstawieniaAgenta;
using UstawieniaAlarmówInnych = Evvitor.Model.UstawieniaAlarmówInnych;
using UstawieniaAlarmówObumarcia = Evvitor.Model.UstawieniaAlarmówObumarcia;
using UstawieniaAlarmówZamknięcia = Evvitor.Model.UstawieniaAlarmówZamknięcia;

namespace Evvitor.Agent.API;

/// <summary>
/// All actions sit under api/dashboard and accept only POST, including the read-only ones.
/// </summary>
[ApiController]
[Route("api/dashboard")]
public class DashboardController : EvvitorApiController
{
    public DashboardController() : base() { }

    /// <summary>
    /// The response list has one item per dashboard item type except chart and channel, then one
    /// chart item, then one item per channel.
    /// </summary>
    [Route("get")]
    [HttpPost]
    public IActionResult Get()
    {
        try
        {
            SystemState.StanMałżyGetter malže = _agent.SystemState.Małże;
            // Only alarms with IsAlarm set are considered. ToArray fixes the order so that the
            // numbering below matches the order the alarms are checked later.
            AlarmStateBase[] alarmy = _agent.SystemState.Alarmy.Where(a => { return a.IsAlarm; }).ToArray();
            // TmpId is written onto the alarm objects themselves, numbered 0 to n-1. The
            // alarmNotification item sends it as the notification id.
            for (int i = 0; i < alarmy.Length; i++)
                alarmy[i].TmpId = i;
            // The latest stored reading can be null when none exists. Every item that reads it
            // falls back to null, "-" or 0.
            OdczytHistoria? czytHistoria = _agent.OdczytyDAL.OdczytHistoria_GetLatest();
            UstawieniaAgenta ustawieniaAgenta = _agent.ConfigManager.UstawieniaAgenta;

            UstawieniaAlarmówInnych ustawieniaAlarmówInnych = _agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówInnych;
            UstawieniaAlarmówObumarcia[] ustawieniaAlarmówObumarcia = _agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówObumarcia;
            UstawieniaAlarmówZamknięcia[] ustawieniaAlarmówZamknięcia = _agent.ConfigManager.UstawieniaAlarmów.UstawieniaAlarmówZamknięcia;
            // Takes the opening threshold of the enabled death-alarm setting with the lowest
            // Stopień. For example, enabled degree 1 with 90 and degree 2 with 80 give 90.
            int? ustawieniaAlarmówObumarciaNajniższyPróg = ustawieniaAlarmówObumarcia.Where(s => s.CzyWłączony).OrderBy(s => s.Stopień).Select(s => s.PrógOtwarcia).FirstOrDefault();
            // A threshold of 0 or below becomes null, which GetState replaces with 100.
            ustawieniaAlarmówObumarciaNajniższyPróg = ustawieniaAlarmówObumarciaNajniższyPróg <= 0 ? null : ustawieniaAlarmówObumarciaNajniższyPróg;

            var isServiceMode = ustawieniaAgenta.TrybSerwisowy;

            List<AlarmStateBase> alarmsToRemDisplay = new List<AlarmStateBase>();
            // In service mode alarmsToRemDisplay stays empty, so no item reports an alarm date,
            // level or notification.
            if (!isServiceMode && alarmy.Length > 0)
            {
                foreach (var alarm in alarmy)
                {
                    // An alarm is kept only if its kind's CzySygnalizacjaProgram flag is set.
                    // Kinds not listed in the switch are always dropped. continue moves to the
                    // next alarm without adding this one.
                    switch (alarm.RodzajAlarmu)
                    {
                        case RodzajAlarmu.ZamknięcieMałż:
                            // The closing setting is matched by Stopień equal to the alarm's
                            // level. If no setting matches, the alarm counts as not signalled and
                            // is skipped.
                            if (!(ustawieniaAlarmówZamknięcia.FirstOrDefault(u => u.Stopień == (alarm as AlarmLevelState).AlarmLevel)?.CzySygnalizacjaProgram ?? false))
                                continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                        case RodzajAlarmu.ObumarcieMałż:
                            // Death alarms are matched to their setting by level in the same way.
                            if (!(ustawieniaAlarmówObumarcia.FirstOrDefault(u => u.Stopień == (alarm as AlarmLevelState).AlarmLevel)?.CzySygnalizacjaProgram ?? false))
                                continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                        case RodzajAlarmu.TemperaturaPozaSkalą:
                            if (!ustawieniaAlarmówInnych.TemperaturaPozaSkaląCzySygnalizacjaProgram) continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                        case RodzajAlarmu.PrzepływPozaZakresemParametrów:
                            if (!ustawieniaAlarmówInnych.PrzepływPozaZakresemParametrówCzySygnalizacjaProgram) continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                        case RodzajAlarmu.KomunikacjaSbm:
                            if (!ustawieniaAlarmówInnych.KomunikacjaSBMCzySygnalizacjaProgram) continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                        case RodzajAlarmu.OtwarciePokrywy:
                            if (!ustawieniaAlarmówInnych.OtwarciePokrywyCzySygnalizacjaProgram) continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                        case RodzajAlarmu.OtwarciePokrywyTylne:
                            if (!ustawieniaAlarmówInnych.OtwarciePokrywyTylneCzySygnalizacjaProgram) continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                        case RodzajAlarmu.Pompa:
                            if (!ustawieniaAlarmówInnych.PompaCzySygnalizacjaProgram) continue;
                            alarmsToRemDisplay.Add(alarm);
                            break;
                    }
                }
            }

            // A local function that captures the collections and settings above, so it must run
            // only after the filtering loop. Only alarmNotification gets the notification item
            // class; every other type gets a plain DashboardItem.
            object CreateDashboardItem(DashboardItemType type)
            {
                IDashboardItemBase item;
                if (type == DashboardItemType.alarmNotification)
                    item = new DashboardItemAlarmNotification();
                else
                    item = new DashboardItem();
                item.Type = type;

                switch (type)
                {
                    case DashboardItemType.connection:
                        {
                            string value;
                            DateTime? dateAlarm;
                            // An Errors connection status takes precedence over the age of the
                            // reading. The item is then dated by when the errors began.
                            if (Singleton<AgentConnectionStatusManager>.Instance.AgentControllerConnectionStatus == AgentControllerConnectionStatus.Errors)
                            {
                                value = DashboardItemConnectionState.error.ToString();
                                dateAlarm = Singleton<AgentConnectionStatusManager>.Instance.ErrorStartDate;
                            }
                            else
                            {
                                // online means the latest stored reading is at most 5 seconds old
                                // by local time. Otherwise the state is delayed, dated by the
                                // last reading, or null when no reading exists.
                                value = (czytHistoria?.Data >= System.DateTime.Now.AddSeconds(-5) ?
                                    DashboardItemConnectionState.online : DashboardItemConnectionState.delayed).ToString();
                                dateAlarm = value == DashboardItemConnectionState.online.ToString() ? null : czytHistoria?.Data;
                            }
                            item.Value = value;
                            item.DateAlarm = dateAlarm;
                            break;
                        }
                    // The camera URL comes straight from the agent settings and carries no alarm
                    // date.
                    case DashboardItemType.url:
                        item.Value = ustawieniaAgenta.UrlKamery;
                        break;
                    // The date is the earliest start among displayed closing and death alarms.
                    case DashboardItemType.alarms:
                        item.DateAlarm = alarmsToRemDisplay.Where(a => { return a.RodzajAlarmu == RodzajAlarmu.ZamknięcieMałż || a.RodzajAlarmu == RodzajAlarmu.ObumarcieMałż; })
                            .OrderBy(a => { return a.DataRozpoczęcia; }).Select(a => { return (DateTime?)a.DataRozpoczęcia; }).FirstOrDefault();
                        // Counts distinct alarm kinds, not alarms, so the value is "0", "1" or
                        // "2". For example, two closing alarms and one death alarm give "2".
                        item.Value = (alarmsToRemDisplay.Where(a => { return a.RodzajAlarmu == RodzajAlarmu.ZamknięcieMałż || a.RodzajAlarmu == RodzajAlarmu.ObumarcieMałż; })
                            .Select(a => { return a.RodzajAlarmu; })).Distinct().Count().ToString();
                        break;
                    // Takes the first displayed death alarm in list order, not the earliest one.
                    // Its level becomes StatusAlarm, and the value is left empty.
                    case DashboardItemType.death:
                        {
                            var da = alarmsToRemDisplay.FirstOrDefault(a => { return a.RodzajAlarmu == RodzajAlarmu.ObumarcieMałż; });
                            item.StatusAlarm = (da as AlarmLevelState)?.AlarmLevel;
                            item.DateAlarm = da?.DataRozpoczęcia;
                            item.Value = "";
                            break;
                        }
                    // Works like the death item, but for closing alarms.
                    case DashboardItemType.closing:
                        {
                            var da = alarmsToRemDisplay.FirstOrDefault(a => a.RodzajAlarmu == RodzajAlarmu.ZamknięcieMałż);
                            item.StatusAlarm = (da as AlarmLevelState)?.AlarmLevel;
                            item.DateAlarm = da?.DataRozpoczęcia;
                            item.Value = "";
                            break;
                        }
                    case DashboardItemType.temperature:
                        item.DateAlarm = alarmsToRemDisplay.FirstOrDefault(a => a.RodzajAlarmu == RodzajAlarmu.TemperaturaPozaSkalą)?.DataRozpoczęcia;
                        // "N1" formats with one decimal in the current culture, so 21.46 gives
                        // "21.5". A missing reading or temperature gives "-".
                        item.Value = czytHistoria?.Temperatura != null ? czytHistoria.Temperatura.Value.ToString("N1") : "-";
                        break;
                    // Only the alarm date is set here; Value is left as constructed.
                    case DashboardItemType.flowmeter:
                        item.DateAlarm = alarmsToRemDisplay.FirstOrDefault(a => a.RodzajAlarmu == RodzajAlarmu.PrzepływPozaZakresemParametrów)?.DataRozpoczęcia;
                        break;
                    case DashboardItemType.pump:
                        item.DateAlarm = alarmsToRemDisplay.FirstOrDefault(a => a.RodzajAlarmu == RodzajAlarmu.Pompa)?.DataRozpoczęcia;
                        // The value is "0" only when no pump alarm is displayed and a pump sensor
                        // channel above 0 is configured. With channel 0 it is always "1".
                        item.Value = item.DateAlarm == null && ustawieniaAgenta.CzujnikPompyNumerKanału > 0 ? "0" : "1";
                        break;
                    case DashboardItemType.lid:
                        {
                            // Lid alarms hidden by their signalling settings count as absent for
                            // both the date and the value.
                            var malze = alarmsToRemDisplay.FirstOrDefault(a => a.RodzajAlarmu == RodzajAlarmu.OtwarciePokrywy);
                            var tyl = alarmsToRemDisplay.FirstOrDefault(a => a.RodzajAlarmu == RodzajAlarmu.OtwarciePokrywyTylne);
                            var dataMalze = malze?.DataRozpoczęcia;
                            var dataTyl = tyl?.DataRozpoczęcia;
                            // Reports the earlier start of the front and back lid alarms. For
                            // example, front at 10:00 and back at 10:05 gives 10:00 with value
                            // both.
                            item.DateAlarm = dataMalze == null && dataTyl == null ? null
                                : dataMalze != null && dataTyl != null ? dataMalze < dataTyl ? dataMalze : dataTyl
                                : dataMalze != null ? dataMalze : dataTyl;
                            item.Value = dataMalze == null && dataTyl == null ? DashboardItemLidType.none.ToString()
                                 : dataMalze != null && dataTyl != null ? DashboardItemLidType.both.ToString()
                                 : dataMalze != null ? DashboardItemLidType.front.ToString() : DashboardItemLidType.back.ToString();
                            break;
                        }
                    case DashboardItemType.alarmNotification:
                        {
                            // Read once so every alarm is compared against the same instant.
                            DateTime dateNow = DateTime.Now;
                            // Keeps only open alarms (no end date) whose start lies within 15
                            // seconds of now, in either direction. For example, one started 10 s
                            // ago is included and one started 20 s ago is not. Each entry pairs
                            // the alarm's TmpId, or 0 if none, with its message.
                            item.Value = alarmsToRemDisplay.Where(a => { return a.DataZakończenia == null && Math.Abs(Helper.GetDifferenceBetweenDatesInTicks(a.DataRozpoczęcia, dateNow)) < Helper.FifteenSecondsInTicks; }).ToList().Select(a => new DashboardItemAlarmNotificationValue(a.TmpId.GetValueOrDefault(), Helper.GetAlarmNotificationMessage(a.RodzajAlarmu)))
                                .ToList();
                            break;
                        }
                }
                return item;
            }

            // Enum.GetValues returns the types in ascending order of their values. Chart and
            // channel are left out because they are added below with their own item class.
            List<object> result = Enum.GetValues<DashboardItemType>()
                .Where(t => t != DashboardItemType.chart && t != DashboardItemType.channel)
                .Select(t => CreateDashboardItem(t))
                .ToList();

            // The chart percent averages the latest stored reading, not the live channel states,
            // and applies the death threshold found above.
            result.Add(new DashboardItemKanał()
            {
                Type = DashboardItemType.chart,
                Value = new DashboardItemKanałValue()
                {
                    Percent = GetSrednieOtwarcieMalzy(czytHistoria, ustawieniaAgenta, ustawieniaAlarmówObumarciaNajniższyPróg)
                }
            });

            // Channels are looked up by IndexKanalu from 1 to the channel count. A missing channel
            // gives a null percent and therefore the off status.
            UstawieniaMałże[] ustawieniaMałże = _agent.AgentDAL.UstawieniaMałże_Get();
            // Loops over channel numbers 1 to the count of live states. IsChannelOn returns false
            // above 8, so such channels report off.
            for (int i = 1; i <= malže.Count(); i++)
            {
                // Live channel state with the matching IndexKanalu. Null when none has that
                // number.
                var malza = malže.FirstOrDefault((o) => { return o.IndexKanalu == i; });
                // Autocalibration data is matched by channel name, for example "M03" for channel
                // 3. A missing entry gives false and no end date.
                var autokalibracja = ustawieniaMałże.FirstOrDefault(u => u.NazwaKanału == $"M0{i}")?.ToEvvitorAPIViewModel();

                result.Add(new DashboardItemKanał()
                {
                    Type = DashboardItemType.channel,
                    Value = new DashboardItemKanałValue()
                    {
                        Name = $"M0{i}",
                        Percent = malza?.WartośćProcentowa,
                        Status = GetState(malza?.WartośćProcentowa, IsChannelOn(i, ustawieniaAgenta), ustawieniaAlarmówObumarciaNajniższyPróg),
                        CzyTrwaAutokalibracja = autokalibracja?.CzyTrwaAutokalibracja ?? false,
                        DataZakonczeniaAutokalibracji = autokalibracja?.DataZakonczeniaAutokalibracji
                    }
                });
            }

            return CreateResponse(System.Net.HttpStatusCode.OK, result);
        }
        catch (Exception ex)
        {
            return HandleApiException(ex);
        }
    }

    /// <summary>
    /// Returns the configured display name of the agent as the response body.
    /// </summary>
    [HttpPost]
    [Route("get-agent-name")]
    public IActionResult GetAgentName()
    {
        try
        {
            string nazwaAgenta = _agent.ConfigManager.AgentDisplayName;
            return CreateResponse(System.Net.HttpStatusCode.OK, nazwaAgenta);
        }
        catch (Exception ex)
        {
            return HandleApiException(ex);
        }
    }

    /// <summary>
    /// The body is a bare JSON boolean: true switches the pump on and false switches it off.
    /// </summary>
    [Route("set-pump")]
    [HttpPost]
    public IActionResult SetPump([FromBody] bool state)
    {
        try
        {
            // Only switching off requires service mode. The pump is set to the state sent.
            if (!state && !_agent.ConfigManager.UstawieniaAgenta.TrybSerwisowy)
            {
                _agent.Logger.Write(LogEventLevel.Warning, "Set pump state. No Service Mode.");
                return CreateEnumErrorResponse(System.Net.HttpStatusCode.BadRequest, ApiError.Error_NoServiceMode);
            }
            // Pompa_Set reports success as a bool. The result is logged at Information level
            // before it is checked.
            var result = _agent.Sterownik.Pompa_Set(state);
            _agent.Logger.Write(LogEventLevel.Information, $"Set pump state. Result: {result}");
            // A failed write is reported as 400 with Error_SetPump, not as a server error.
            if (!result) return CreateEnumErrorResponse(System.Net.HttpStatusCode.BadRequest, ApiError.Error_SetPump);
            return CreateResponse(System.Net.HttpStatusCode.OK);
        }
        catch (Exception ex)
        {
            return HandleApiException(ex);
        }
    }


    #region private
    /// <summary>
    /// Returns the DataAlarm of the first alarm of the given kind in array order. The cast to
    /// DateTime? makes the result null, not DateTime.MinValue, when none matches.
    /// </summary>
    private DateTime? GetDataRozpoczęciaAlarmu(AlarmWyliczony[] alarmy, RodzajAlarmu rodzajAlarmu)
    {
        return alarmy.Where(a => a.RodzajAlarmu == rodzajAlarmu).Select(a => (DateTime?)a.DataAlarmu).FirstOrDefault();
    }

    /// <summary>
    /// The order of checks matters. A null reading or a disabled channel is off even at 0%. 0%
    /// on an enabled channel is closed. With the default threshold of 100, a reading of 101 is
    /// dead and 100 is active.
    /// </summary>
    private DashboardItemChannelState GetState(short? percent, bool isChannelOn, int? threshold = null)
    {
        threshold ??= 100;
        // The value is widened to int? so it can be compared with the int? threshold.
        int? prc = percent;
        if (percent is null || !isChannelOn) return DashboardItemChannelState.off;
        if (prc == 0) return DashboardItemChannelState.closed;
        if (prc > threshold) return DashboardItemChannelState.dead;
        return DashboardItemChannelState.active;
    }

    /// <summary>
    /// Maps channel numbers 1 to 8 to the enable flags M01 to M08. Any other number is treated as
    /// disabled.
    /// </summary>
    private bool IsChannelOn(int index, UstawieniaAgenta ustawieniaAgenta)
    {
        switch (index)
        {
            case 1: return ustawieniaAgenta.M01;
            case 2: return ustawieniaAgenta.M02;
            case 3: return ustawieniaAgenta.M03;
            case 4: return ustawieniaAgenta.M04;
            case 5: return ustawieniaAgenta.M05;
            case 6: return ustawieniaAgenta.M06;
            case 7: return ustawieniaAgenta.M07;
            case 8: return ustawieniaAgenta.M08;
            default: return false;
        }
    }

    /// <summary>
    /// Averages live channel states. GetState gets no threshold here, so the default of 100
    /// applies, and closed channels at 0% are not counted.
    /// </summary>
    private short GetSrednieOtwarcieMalzy(SystemState.StanMałżyGetter odczyty, UstawieniaAgenta ustawienia_agenta)
    {
        int sum = 0;
        int ile = 0;
        // Only channels in the active state are averaged here, using integer division. For example,
        // 50 and 75 give 62.
        for (int i = 1; i <= odczyty.Count(); i++)
        {
            var malza = odczyty.FirstOrDefault((o) => { return o.IndexKanalu == i; });
            // Channel numbers with no live state are skipped and not counted.
            if (malza is not null)
                if (GetState(malza?.WartośćProcentowa, IsChannelOn(i, ustawienia_agenta)) == DashboardItemChannelState.active)
                {
                    sum += malza.WartośćProcentowa;
                    ile++;
                }
        }
        // Returns 0 when no channel qualifies, which also avoids dividing by zero.
        if (sum == 0 || ile == 0) return 0;

        return (short)(sum / ile);
    }

    /// <summary>
    /// Averages channels that are active or closed. Closed channels add 0 but still count, so they pull
    /// the mean down. Channels above the threshold, or disabled, are left out. For example, 60, 0
    /// (closed) and 91 with threshold 90 give (60+0)/2 = 30.
    /// </summary>
    private short GetSrednieOtwarcieMalzy(OdczytHistoria? historia, UstawieniaAgenta ustawienia_agenta, int? threshold = null)
    {
        int sum = 0;
        int ile = 0;
        // Each reading M01 to M08 is paired with the enable flag of the same number and with the
        // shared death threshold.
        var state = GetState(historia?.M01, ustawienia_agenta.M01, threshold);
        // The null-forgiving dereference holds because active and closed are only returned for a
        // non-null reading.
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M01!.Value;
            ile++;
        }
        state = GetState(historia?.M02, ustawienia_agenta.M02, threshold);
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M02!.Value;
            ile++;
        }
        state = GetState(historia?.M03, ustawienia_agenta.M03, threshold);
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M03!.Value;
            ile++;
        }
        state = GetState(historia?.M04, ustawienia_agenta.M04, threshold);
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M04!.Value;
            ile++;
        }
        state = GetState(historia?.M05, ustawienia_agenta.M05, threshold);
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M05!.Value;
            ile++;
        }
        state = GetState(historia?.M06, ustawienia_agenta.M06, threshold);
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M06!.Value;
            ile++;
        }
        state = GetState(historia?.M07, ustawienia_agenta.M07, threshold);
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M07!.Value;
            ile++;
        }
        state = GetState(historia?.M08, ustawienia_agenta.M08, threshold);
        if (state == DashboardItemChannelState.active || state == DashboardItemChannelState.closed)
        {
            sum += historia!.M08!.Value;
            ile++;
        }
        // When every counted channel is closed the sum is 0, and 0 is returned, which equals the
        // mean.
        if (sum == 0 || ile == 0) return 0;
        // Decimal division rounded half away from zero. For example, 61 and 62 give 61.5, which
        // becomes 62, whereas the live-state overload truncates.
        var result = Math.Round((decimal)sum / (decimal)ile, MidpointRounding.AwayFromZero);
        // Clamps to the short range because an explicit decimal-to-short conversion throws on
        // out-of-range values.
        if (result > short.MaxValue)
            return short.MaxValue;
        if (result < short.MinValue)
            return short.MinValue;
        return (short)result;
    }
    #endregion
}
