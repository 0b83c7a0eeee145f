/*
 * Drives a controller over Modbus through a driver that Connect creates once from a factory,
 * reading fixed register windows into typed objects and writing settings and output bits back. All
 * bus access goes through InternalRead or the InternalWrite* methods, each of which calls
 * EnsureConnected first, retries up to configured counts with blocking sleeps between attempts,
 * and reports connection or reading state to the AgentConnectionStatusManager singleton. Most
 * public getters and setters block on these async helpers with Result, so callers get synchronous
 * answers. The lamp, buzzer, pump and valve share register 52: each setter reads registers 51 to
 * 53, changes one bit and writes the whole word back. Diagnostic text goes out through the
 * OnLogDebug and OnLogTrace events, while the ILogger is only handed to the driver.
 */
namespace Evvitor.Controller.ShortAutokalibracja;

using AMWD.Modbus.Common.Structures;
using Microsoft.Extensions.Logging;
using Evvitor.Controller.Driver;
using Evvitor.Controller.ModBus;
using Evvitor.Controller.ShortAutokalibracja.ModBus;
using Evvitor.Controller.ShortAutokalibracja.ModBus.Odczyty;
using Evvitor.Controller.ShortAutokalibracja.ModBus.Ustawienia;
using Evvitor.Model;
using Obrovio.Common;

/// <summary>
/// Each instance owns its own driver, created in Connect and released in Dispose.
/// </summary>
public class Sterownik : IDisposable
{
    /// <summary>
    /// Raised by LogDebug for completed reads and writes and for failures such as a lost reconnect,
    /// a write timeout or a caught exception; with no subscriber the message is dropped.
    /// </summary>
    public event EventHandler<SterownikEventArgs>? OnLogDebug;
    /// <summary>
    /// Raised by LogTrace for the step-by-step retry and connection messages.
    /// </summary>
    public event EventHandler<SterownikEventArgs>? OnLogTrace;

    public void LogDebug(string message)
    {
        OnLogDebug?.Invoke(this, new SterownikEventArgs { Message = message });
    }

    public void LogTrace(string message)
    {
        OnLogTrace?.Invoke(this, new SterownikEventArgs { Message = message });
    }

    /// <summary>
    /// Port name handed to the driver factory in Connect.
    /// </summary>
    public string? ComPort => sterownikConfig.ComPort;
    /// <summary>
    /// Exposes the same config object, narrowed to pin-logic settings; the pump methods read
    /// ReversePumpPinState from it.
    /// </summary>
    public ISterownikPinsLogicConfig PinsLogicConfig => sterownikConfig;
    /// <summary>
    /// Highest channel number; channels run from 0 to 16, so Nastawy_GetAll reads 17 blocks.
    /// </summary>
    public const int MaxKanal = 16;

    /// <summary>
    /// Modbus unit address used by every request this class builds itself.
    /// </summary>
    private byte DeviceId => sterownikConfig.DeviceId;

    /// <summary>
    /// Null until the first Connect and again after Dispose; IsConnected reports false while it is
    /// null.
    /// </summary>
    private IModBusDriver? modbusClient;
    private readonly IModBusDriverFactory modBusDriverFactory;
    private ISterownikConfig sterownikConfig;
    /// <summary>
    /// Only passed on to the driver factory; this class's own messages leave through the events.
    /// </summary>
    private ILogger logger;

    /// <summary>
    /// Uses the default ModBusDriverFactory.
    /// </summary>
    public Sterownik(ISterownikConfig sterownikConfig, ILogger logger)
    {
        this.sterownikConfig = sterownikConfig;
        this.logger = logger;
        this.modBusDriverFactory = new ModBusDriverFactory();
    }

    /// <summary>
    /// Takes the factory from the caller, which decides what driver Connect builds.
    /// </summary>
    public Sterownik(IModBusDriverFactory modBusDriverFactory, ISterownikConfig sterownikConfig, ILogger logger)
    {
        this.sterownikConfig = sterownikConfig;
        this.logger = logger;
        this.modBusDriverFactory = modBusDriverFactory;
    }

    /// <summary>
    /// Does nothing when already connected. Otherwise it calls Connect up to
    /// ConnectRetryCountBeforeFailure times, checking IsConnected after each wait; with a count of
    /// 0 or less no attempt is made. Success or failure is reported to the status manager. On
    /// failure it throws the innermost exception of a faulted ConnectingTask; in any other failing
    /// case it returns normally without a connection, so callers can't take a normal return as
    /// success.
    /// </summary>
    protected async Task EnsureConnected()
    {
        var retryCount = -1;
        if (!IsConnected)
        {
            LogTrace("EnsureConnected !IsConnected");
            retryCount = 0;
            while (retryCount < sterownikConfig.ConnectRetryCountBeforeFailure)
            {
                LogTrace($"EnsureConnected ConnectRetryCountBeforeFailure={retryCount} awaiting Connect");
                await Connect();
                // dodałem aby dodatkowo swoje odczekał zanim zapadnie decyzja czy
                // urządzenie gotowe
                LogTrace($"EnsureConnected ConnectWaitMs={sterownikConfig.ConnectWaitMs}");
                if (sterownikConfig.ConnectWaitMs > 0)
                {
                    // Thread.Sleep blocks the thread inside this async method rather than yielding
                    // it.
                    System.Threading.Thread.Sleep(sterownikConfig.ConnectWaitMs);
                }

                if (IsConnected)
                {
                    Singleton<AgentConnectionStatusManager>.Instance.SetControllerConnectionState(true);
                    LogTrace("EnsureConnected Reconnected: " + retryCount);
                    break;
                }
                else
                {
                    retryCount++;
                }
            }

            if (IsConnected != true)
            {
                Singleton<AgentConnectionStatusManager>.Instance.SetControllerConnectionState(false);
                LogDebug("Reconnect failed");
                if (modbusClient is not null)
                {
                    if (modbusClient.ConnectingTask?.Status == TaskStatus.Faulted)
                    {
                        // Walks InnerException to the last link, so for example an
                        // AggregateException wrapping an IOException ends with the IOException,
                        // which is what the caller sees.
                        Exception? nestedException = modbusClient.ConnectingTask.Exception;
                        Exception? mostNestedException = nestedException;
                        while (nestedException is not null)
                        {
                            mostNestedException = nestedException;
                            nestedException = nestedException.InnerException;
                        }

                        if (mostNestedException is not null)
                        {
                            // throw last innerException object
                            throw mostNestedException;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes up to ReadRetryCountBeforeFailure attempts. A null reply sleeps ReadWaitMs; if the
    /// link then looks down the loop goes round so EnsureConnected can reconnect, but if the link
    /// is still up it stops at once. Failure, or a count of 0, returns an empty sequence, not null.
    /// Each register is cast to short, so a raw 0xFFFF arrives as -1.
    /// </summary>
    protected async Task<IEnumerable<short>> InternalRead(byte deviceId, ushort address, ushort length)
    {
        int retryCount = -1;

        for (retryCount = 0; retryCount < sterownikConfig.ReadRetryCountBeforeFailure; retryCount++)
        {
            await EnsureConnected();
            var result = await modbusClient.ReadHoldingRegisters(deviceId, address, length);
            // Every attempt updates the readings state, so one failed attempt shows as false until
            // a later read succeeds.
            Singleton<AgentConnectionStatusManager>.Instance.SetReadingsState(result is not null);
            if (result is null)
            {
                LogTrace("odczyty == null");
                if (sterownikConfig.ReadWaitMs > 0)
                {
                    System.Threading.Thread.Sleep(sterownikConfig.ReadWaitMs);
                }

                if (!IsConnected) // Bardziej priorytetowa, rozłączenie się musi odświeżyć połączenie
                {
                    LogTrace("!this.IsConnected + continue"); // only for debug
                    continue; // I allow the while do another iteration
                }

                LogTrace("!this.IsConnected + break"); // only for debug
                break; // I not allow the while do another iteration
            }
            else
            {
                LogDebug("Read modBus");
                // The projection is lazy; it is enumerated later by the ReadFunction or by the
                // caller.
                return result.Select(o => (short)o.RegisterValue);
            }
        }

        return Array.Empty<short>();
    }

    /// <summary>
    /// Reads the definition's window shifted by offset, e.g. NastawyKanalu with offset 24 reads
    /// registers 280 to 287, and hands the raw registers, empty after a failure, to ReadFunction.
    /// </summary>
    protected async Task<object> InternalRead(FuncDefinition func, ushort offset = 0)
    {
        var value = await InternalRead(this.DeviceId, (ushort)(func.StartAddress + offset), func.Length);
        return func.ReadFunction(value);
    }

    /// <summary>
    /// Writes one holding register through WriteHoldingRegister, using ReadRetryCountBeforeFailure
    /// as the attempt count. After a failed write the loop goes on to the next attempt whether or
    /// not the link is up, and false comes back once the attempts are used.
    /// </summary>
    protected async Task<bool> InternalWrite(byte deviceId, ushort address, ushort valueToWrite)
    {
        for (var retryCount = 0; retryCount < sterownikConfig.ReadRetryCountBeforeFailure; retryCount++)
        {
            await EnsureConnected();
            var result = await modbusClient.WriteHoldingRegister(deviceId, address, valueToWrite);

            if (result)
            {
                LogDebug("Write modBus");
                return true;
            }
            else
            {
                LogTrace("zapis == false");
                if (sterownikConfig.ReadWaitMs > 0)
                {
                    System.Threading.Thread.Sleep(sterownikConfig.ReadWaitMs);
                }

                if (!IsConnected) // Bardziej priorytetowa, rozłączenie się musi odświeżyć połączenie
                {
                    LogTrace("!this.IsConnected + continue"); // only for debug
                    continue; // I allow the while do another iteration
                }

                LogTrace("!this.IsConnected + break"); // only for debug
            }
        }

        return false;
    }

    /// <summary>
    /// Sends one register through the multi-register WriteRegisters call and waits at most 5
    /// seconds, blocking the thread with Task.WaitAll. A timeout is logged and uses up an attempt;
    /// a false result sleeps ReadWaitMs and also moves to the next attempt. All the output setters
    /// write register 52 through this method.
    /// </summary>
    protected async Task<bool> InternalWriteRegister(byte deviceId, ushort address, ushort valueToWrite)
    {
        for (var retryCount = 0; retryCount < sterownikConfig.ReadRetryCountBeforeFailure; retryCount++)
        {
            await EnsureConnected();

            ModbusObject item = new ModbusObject();
            item.Address = address;
            item.Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister;
            item.RegisterValue = valueToWrite;

            var registers = new List<ModbusObject>(1);
            registers.Add(item);

            var modbusTask = modbusClient.WriteRegisters(deviceId, registers);

            if (Task.WaitAll(new[] { modbusTask }, TimeSpan.FromSeconds(5)))
            {
                // WaitAll returned true, so the task has completed and Result doesn't block.
                var result = modbusTask.Result;

                if (result)
                {
                    LogDebug("Write modBus");
                    return true;
                }
                else
                {
                    LogTrace("zapis == false");
                    if (sterownikConfig.ReadWaitMs > 0)
                    {
                        System.Threading.Thread.Sleep(sterownikConfig.ReadWaitMs);
                    }

                    if (!IsConnected) // Bardziej priorytetowa, rozłączenie się musi odświeżyć połączenie
                    {
                        LogTrace("!this.IsConnected + continue"); // only for debug
                        continue; // I allow the while do another iteration
                    }

                    LogTrace("!this.IsConnected + break"); // only for debug
                }
            }
            else
            {
                LogDebug("Write modBus TIMEOUT");
            }
        }

        return false;
    }

    /// <summary>
    /// Writes the whole list in one WriteRegisters call per attempt, with the same retry and wait
    /// rules as InternalWriteRegister but no timeout of its own. The calibration and channel-type
    /// setters use it so their registers go out together.
    /// </summary>
    protected async Task<bool> InternalWriteRegisters(byte deviceId, List<ModbusObject> registers)
    {
        int retryCount = -1;
        for (retryCount = 0; retryCount < sterownikConfig.ReadRetryCountBeforeFailure; retryCount++)
        {
            LogTrace($"InternalWriteRegisters retry {retryCount} awaiting EnsureConnected");
            await EnsureConnected();

            LogTrace($"InternalWriteRegisters awaiting WriteRegisters");
            var result = await modbusClient.WriteRegisters(deviceId, registers);

            if (result)
            {
                LogDebug("Write modBus");
                return true;
            }
            else
            {
                LogTrace("zapis == false");
                if (sterownikConfig.ReadWaitMs > 0)
                {
                    System.Threading.Thread.Sleep(sterownikConfig.ReadWaitMs);
                }

                if (!IsConnected) // Bardziej priorytetowa, rozłączenie się musi odświeżyć połączenie
                {
                    LogTrace("!this.IsConnected + continue"); // only for debug
                    continue; // I allow the while do another iteration
                }

                LogTrace("!this.IsConnected + break"); // only for debug
            }
        }

        return false;
    }

    /// <summary>
    /// Builds the driver on first use from ComPort and the logger, then connects only if it isn't
    /// connected yet, so repeated calls reuse one driver. After Dispose the field is null again and
    /// a call builds a fresh driver.
    /// </summary>
    public async Task Connect()
    {

        if (modbusClient == null)
        {
            modbusClient = modBusDriverFactory.GetModBusDriver(sterownikConfig.ComPort, logger);
        }

        if (!modbusClient.IsConnected)
        {
            await modbusClient.Connect();
        }
    }

    public bool IsConnected
    {
        get { return modbusClient?.IsConnected ?? false; }
    }

    /// <summary>
    /// Registers 0 to 33; StatusKanalow starts right after, at 34.
    /// </summary>
    private static readonly FuncDefinition Odczyt = new()
    {
        StartAddress = 0,
        Length = 34,
        IsWritable = false,
        ReadFunction = (value) => new Odczyt(value.ToArray())
    };

    /// <summary>
    /// 0x22 is 34, so this window covers registers 34 to 49.
    /// </summary>
    private static readonly FuncDefinition StatusKanalow = new()
    {
        StartAddress = 0x22,
        Length = 16,
        IsWritable = false,
        ReadFunction = value => new StatusKanalow(value.ToArray())
    };

    /// <summary>
    /// Channel n's block starts at 256 + n*8. Channel 16 ends at register 391, just before
    /// Parametry at 392. A failed read (no registers) gives null, as Nastawy_GetAll and
    /// GetClamChannelConfig expect.
    /// </summary>
    private static readonly FuncDefinition NastawyKanalu = new()
    {
        StartAddress = 256,
        Length = 8,
        IsWritable = true,
        ReadFunction = value => value.Any() ? new Nastawy(value.ToArray()) : null
    };

    /// <summary>
    /// Registers 392 to 407, directly after the last channel block.
    /// </summary>
    private static readonly FuncDefinition Parametry = new()
    {
        StartAddress = 392,
        Length = 16,
        IsWritable = true,
        ReadFunction = value => new Parametry(value.ToArray())
    };

    /// <summary>
    /// Registers 512 to 528; ReadFunction gets the raw sequence rather than an array.
    /// </summary>
    private static readonly FuncDefinition Wersja = new()
    {
        StartAddress = 512,
        Length = 17,
        IsWritable = true,
        ReadFunction = value => new Wersja(value)
    };

    /// <summary>
    /// Registers 51 to 53; register 52, the middle one, is the output word the lamp, buzzer, pump
    /// and valve setters write.
    /// </summary>
    private static readonly FuncDefinition RejestryCyfrowe = new()
    {
        StartAddress = 51,
        Length = 3,
        IsWritable = true,
        ReadFunction = value => new RejestryCyfrowe(value)
    };

    /// <summary>
    /// One register window: StartAddress and Length pick the registers, and ReadFunction turns them
    /// into an object that callers cast with as.
    /// </summary>
    protected class FuncDefinition
    {
        public ushort StartAddress;
        public ushort Length;
        public bool IsWritable;
        public Func<IEnumerable<short>, object> ReadFunction;
    }

    /// <summary>
    /// Accepts an already read RejestryCyfrowe so a setter can compare without a second bus read.
    /// It returns the inverse of the bit, so a cleared bit means on, and false when the read
    /// produced no bits.
    /// </summary>
    public bool Lampa_Get(RejestryCyfrowe? rejestryCyfrowe = null)
    {
        if (rejestryCyfrowe == null)
        {
            rejestryCyfrowe = this.GetRejestryCyfrowe();
        }

        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        // The read index is the configured pin with its byte half swapped, e.g. pin 3 reads bit
        // 11.
        return !rejestryCyfrowe.WejściaWyjścia[Sterownik.PreparePinForReadR52(sterownikConfig.LampModBusPin)];
    }

    /// <summary>
    /// Reads registers 51 to 53 and returns true with no write when the lamp already matches.
    /// Otherwise it writes the whole register 52 with only the lamp bit changed, so bits changed on
    /// the device between the read and the write are overwritten with the values just read.
    /// </summary>
    public bool Lampa_Set(bool stan)
    {
        var rejestryCyfrowe = this.GetRejestryCyfrowe();
        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        if (stan == Lampa_Get(rejestryCyfrowe))
        {
            return true;
        }

        var bools = rejestryCyfrowe.ToggleRegister52Bytes();
        // Writes index the array by the raw pin, with no byte swap, and store the inverse of the
        // wanted state.
        bools[sterownikConfig.LampModBusPin] = !stan;
        ushort newState = bools.ToUInt16();
        return InternalWriteRegister(this.DeviceId, 52, newState).Result;
    }


    /// <summary>
    /// Same inverted-bit rule as Lampa_Get, on BuzzerModBusPin.
    /// </summary>
    public bool Dzwiek_Get(RejestryCyfrowe? rejestryCyfrowe = null)
    {
        if (rejestryCyfrowe == null)
        {
            rejestryCyfrowe = this.GetRejestryCyfrowe();
        }

        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        return !rejestryCyfrowe.WejściaWyjścia[Sterownik.PreparePinForReadR52(sterownikConfig.BuzzerModBusPin)];
    }

    /// <summary>
    /// Same read, compare and write sequence as Lampa_Set, for the buzzer bit.
    /// </summary>
    public bool Dzwiek_Set(bool stan)
    {
        var rejestryCyfrowe = GetRejestryCyfrowe();
        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        if (stan == Dzwiek_Get(rejestryCyfrowe))
        {
            return true;
        }

        var bools = rejestryCyfrowe.ToggleRegister52Bytes();
        bools[sterownikConfig.BuzzerModBusPin] = !stan;
        ushort newState = bools.ToUInt16();
        return InternalWriteRegister(this.DeviceId, 52, newState).Result;
    }

    /// <summary>
    /// Unlike the other outputs, the raw bit goes through OdczytyHelper.GetPinState with
    /// ReversePumpPinState instead of a fixed inversion.
    /// </summary>
    public bool Pompa_Get(RejestryCyfrowe? rejestryCyfrowe = null)
    {
        if (rejestryCyfrowe == null)
        {
            rejestryCyfrowe = GetRejestryCyfrowe();
        }

        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        return OdczytyHelper.GetPinState(rejestryCyfrowe.WejściaWyjścia[Sterownik.PreparePinForReadR52(sterownikConfig.PumpModBusPin)], this.PinsLogicConfig.ReversePumpPinState);
    }

    /// <summary>
    /// Returns true without writing when the pump already matches; otherwise it writes register 52
    /// like the other setters.
    /// </summary>
    public bool Pompa_Set(bool newState)
    {
        var rejestryCyfrowe = GetRejestryCyfrowe();
        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        var currentState = this.Pompa_Get(rejestryCyfrowe);
        if (newState == currentState)
        {
            return true;
        }

        var bools = rejestryCyfrowe.ToggleRegister52Bytes();

        // The pump bit is inverted only when ReversePumpPinState is set, while lamp, buzzer and
        // valve are always written inverted.
        bools[sterownikConfig.PumpModBusPin] = OdczytyHelper.GetPinState(newState, this.PinsLogicConfig.ReversePumpPinState);
        ushort valueToWrite = bools.ToUInt16();
        return InternalWriteRegister(this.DeviceId, 52, valueToWrite).Result;
    }

    /// <summary>
    /// Always writes, flipping the state read just before; returns the write result, or false when
    /// no bits were read.
    /// </summary>
    public bool Pompa_Toggle()
    {
        var rejestryCyfrowe = GetRejestryCyfrowe();
        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        var newState = !Pompa_Get(rejestryCyfrowe);
        var bools = rejestryCyfrowe.ToggleRegister52Bytes();

        bools[sterownikConfig.PumpModBusPin] = OdczytyHelper.GetPinState(newState, this.PinsLogicConfig.ReversePumpPinState);
        ushort valueToWrite = bools.ToUInt16();
        return InternalWriteRegister(this.DeviceId, 52, valueToWrite).Result;
    }

    /// <summary>
    /// Inverted bit on ValveModBusPin, as for the lamp.
    /// </summary>
    public bool Zawor_Get(RejestryCyfrowe? rejestryCyfrowe = null)
    {
        if (rejestryCyfrowe == null)
        {
            rejestryCyfrowe = GetRejestryCyfrowe();
        }

        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        return !rejestryCyfrowe.WejściaWyjścia[Sterownik.PreparePinForReadR52(sterownikConfig.ValveModBusPin)];
    }

    /// <summary>
    /// stanLampy is the wanted valve state; the sequence is the same as in Lampa_Set.
    /// </summary>
    public bool Zawor_Set(bool stanLampy)
    {
        var rejestryCyfrowe = GetRejestryCyfrowe();
        if (rejestryCyfrowe.WejściaWyjścia is null)
        {
            return false;
        }

        if (stanLampy == Zawor_Get(rejestryCyfrowe))
        {
            return true;
        }

        var bools = rejestryCyfrowe.ToggleRegister52Bytes();
        bools[sterownikConfig.ValveModBusPin] = !stanLampy;
        ushort newState = bools.ToUInt16();
        return InternalWriteRegister(this.DeviceId, 52, newState).Result;
    }

    /// <summary>
    /// Blocks the caller on InternalRead through Result.
    /// </summary>
    public Odczyt? Odczyt_Get()
    {
        var result = InternalRead(Odczyt);
        return result.Result as Odczyt;
    }

    /// <summary>
    /// Awaits the read instead of blocking on it.
    /// </summary>
    public async Task<Parametry?> Parametry_Get()
    {
        return await InternalRead(Parametry) as Parametry;
    }

    /// <summary>
    /// A kanal outside 0 to 16 returns null with no bus traffic, and a failed read also gives null.
    /// For example, kanal 16 gives offset 128 and reads registers 384 to 391.
    /// </summary>
    public async Task<Nastawy?> Nastawy_Get(ushort kanal)
    {
        Nastawy? result = null;

        if (kanal >= 0 && kanal <= MaxKanal)
        {
            ushort addressOffset = kanal == 0 ? (ushort)(0) : (ushort)(kanal * NastawyKanalu.Length);

            result = await InternalRead(NastawyKanalu, addressOffset) as Nastawy;
        }

        return result;
    }

    /// <summary>
    /// The first ToArray starts all 17 reads, channels 0 to 16, before any is waited on, so they
    /// may overlap on the one driver. The second ToArray then blocks on each in order. Entries are
    /// null where a read failed.
    /// </summary>
    public Nastawy[] Nastawy_GetAll()
    {
        return Enumerable.Range(0, MaxKanal + 1).Select((i) =>
        {
            return Nastawy_Get((ushort)i);
        }).ToArray().Select(a => a.Result).ToArray();
    }

    /// <summary>
    /// Blocks the caller until the read of registers 34 to 49 finishes.
    /// </summary>
    public StatusKanalow? StatusKanalow_Get()
    {
        var result = InternalRead(StatusKanalow);
        return result.Result as StatusKanalow;
    }

    public Wersja? Wersja_Get()
    {
        var result = InternalRead(Wersja);
        return result.Result as Wersja;
    }

    /// <summary>
    /// Reads one register. A failed read gives 0 through FirstOrDefault, which can't be told apart
    /// from a stored 0.
    /// </summary>
    public async Task<short> ReadRegistry(ushort address)
    {
        var result = (await InternalRead(this.DeviceId, address, 1)).FirstOrDefault();
        return result;
    }


    /// <summary>
    /// Returns an empty sequence after a failed read.
    /// </summary>
    public async Task<IEnumerable<short>> ReadRegistry(ushort address, ushort length)
    {
        var result = await InternalRead(this.DeviceId, address, length);
        return result;
    }

    /// <summary>
    /// Blocking read of registers 51 to 53, used by every output getter and setter.
    /// </summary>
    public RejestryCyfrowe? GetRejestryCyfrowe()
    {
        var result = this.InternalRead(RejestryCyfrowe);
        return result.Result as RejestryCyfrowe;
    }

    /// <summary>
    /// Swaps the low and high byte halves of a 16-bit index: 0 to 7 map to 8 to 15 and 8 to 15 map
    /// to 0 to 7, e.g. 9 becomes 1.
    /// </summary>
    private static int PreparePinForReadR52(int pin)
    {
        if (pin <= 7)
        {
            return pin + 8;
        }
        else
        {
            return pin - 8;
        }
    }

    /// <summary>
    /// Accepts only three-character names whose last character is a digit from 1 to 8; any other
    /// name returns false, and a non-digit last character makes Convert.ToUInt16 throw. ZMAX goes
    /// to register 4 of that channel's block and ZMIN to the next one, e.g. for channel 2, 256 + 4
    /// + 16 = 276 gets ZMAX and 277 gets ZMIN. Both go out in one blocking InternalWriteRegisters
    /// call.
    /// </summary>
    public bool Autocalibration_SetMinMaxValues(string channelName, ushort zmin_value, ushort zmax_value)
    {
        ushort addressOffset = (ushort)(NastawyKanalu.StartAddress + 0x04);

        // max before min - this is also registry updating data sign

        if (channelName.Length == 3)
        {
            // pressure sensors
            var channelNo = Convert.ToUInt16(channelName.Last().ToString());
            if (channelNo < 1 || channelNo > 8)
            {
                // channel not exists in controller
                return false;
            }

            addressOffset += (ushort)(channelNo * NastawyKanalu.Length);
        }
        else
        {
            // unknown channel name format
            return false;
        }

        var registers = new List<ModbusObject>(2);

        var item = new ModbusObject();
        item.Address = addressOffset;
        item.Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister;
        item.RegisterValue = zmax_value;
        registers.Add(item);

        item = new ModbusObject();
        item.Address = (ushort)(addressOffset + 1);
        item.Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister;
        item.RegisterValue = zmin_value; // ZMin
        registers.Add(item);

        return this.InternalWriteRegisters(DeviceId, registers).Result;
    }

    /// <summary>
    /// Accepts only channels 9 and up. It reads the channel's block, sets its type to Przepływ and
    /// writes register 7 of the block, e.g. pin 9 gives 256 + 7 + 72 = 335. The rest of TypPomiaru
    /// goes back as read through ToUShort. When pinToDisable is above 8, that channel's type
    /// register is set to Inne in the same write. Any exception, including one from a failed read
    /// that leaves the settings null, is logged and returns false.
    /// </summary>
    public bool Przepływomierz_SetType(ushort pin, ushort? pinToDisable)
    {
        try
        {
            if (pin < 9) //tylko 9 do 16
            {
                return false;
            }

            //Prepare Pin (On/Off) Register Address
            ushort addressOffset = (ushort)(NastawyKanalu.StartAddress + 07 + (pin * NastawyKanalu.Length));

            //Copy channel settings
            var settings = this.Nastawy_Get((ushort)pin).Result;
            settings!.TypPomiaru.Typ = TypKanalow.Przepływ;

            var registers = new List<ModbusObject>();

            var item = new ModbusObject();
            item.Address = addressOffset;
            item.Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister;
            item.RegisterValue = settings!.TypPomiaru.ToUShort();
            registers.Add(item);

            //disable pin
            if (pinToDisable != null)
            {
                if (pinToDisable > 8)
                {
                    var addressOffsetPinToDisable = (ushort)(NastawyKanalu.StartAddress + 07 + ((int)pinToDisable * NastawyKanalu.Length));

                    //Copy channel settings
                    var settingsOtherPin = this.Nastawy_Get((ushort)pinToDisable).Result;
                    settingsOtherPin!.TypPomiaru.Typ = TypKanalow.Inne;

                    item = new ModbusObject();
                    item.Address = addressOffsetPinToDisable;
                    item.Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister;
                    item.RegisterValue = settingsOtherPin!.TypPomiaru.ToUShort();
                    registers.Add(item);
                }
            }

            return this.InternalWriteRegisters(DeviceId, registers).Result;
        }
        catch (Exception ex)
        {
            LogDebug("Przeplywomierz PIN - Set Type exception: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Same steps as Przepływomierz_SetType, but it sets the type to Temperatura instead of
    /// Przepływ.
    /// </summary>
    public bool Termometr_SetType(ushort pin, ushort? pinToDisable)
    {
        try
        {
            if (pin < 9) //tylko 9 do 16
            {
                return false;
            }

            //Prepare Pin (On/Off) Register Address
            ushort addressOffset = (ushort)(NastawyKanalu.StartAddress + 07 + (pin * NastawyKanalu.Length));

            //Copy channel settings
            var settings = this.Nastawy_Get((ushort)pin).Result;
            settings!.TypPomiaru.Typ = TypKanalow.Temperatura;

            var registers = new List<ModbusObject>();

            var item = new ModbusObject();
            item.Address = addressOffset;
            item.Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister;
            item.RegisterValue = settings!.TypPomiaru.ToUShort();
            registers.Add(item);

            //disable pin
            if (pinToDisable != null)
            {
                if (pinToDisable > 8)
                {
                    var addressOffsetPinToDisable = (ushort)(NastawyKanalu.StartAddress + 07 + ((int)pinToDisable * NastawyKanalu.Length));

                    //Copy channel settings
                    var settingsOtherPin = this.Nastawy_Get((ushort)pinToDisable).Result;
                    settingsOtherPin!.TypPomiaru.Typ = TypKanalow.Inne;

                    item = new ModbusObject();
                    item.Address = addressOffsetPinToDisable;
                    item.Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister;
                    item.RegisterValue = settingsOtherPin!.TypPomiaru.ToUShort();
                    registers.Add(item);
                }
            }

            return this.InternalWriteRegisters(DeviceId, registers).Result;
        }
        catch (Exception ex)
        {
            LogDebug("Termometr PIN - Set Type exception: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Only channels 1 to 8 are accepted; any other channel returns null. The read runs on the
    /// thread pool while the caller blocks on it, so the awaits inside don't resume on the caller's
    /// synchronization context. A failed read returns null; otherwise ZMIN, ZMAX and OFFSET are
    /// copied from the channel block.
    /// </summary>
    public ClamChannelConfig? GetClamChannelConfig(int channel)
    {
        if (channel <= 0 || channel >= 9)
        {
            return null;
        }

        var nastawaKanalu = Task.Run(() => this.Nastawy_Get((ushort)channel)).GetAwaiter().GetResult();
        if (nastawaKanalu == null)
        {
            return null;
        }

        var clamChannelConfig = new ClamChannelConfig
        {
            ClamIndex = channel,
            ZMinValue = nastawaKanalu.ZMIN,
            ZMaxValue = nastawaKanalu.ZMAX,
            Offset = nastawaKanalu.OFFSET
        };
        return clamChannelConfig;
    }

    #region IDisposable

    /// <summary>
    /// disposedValue makes repeat calls do nothing; the first call disposes the driver and clears
    /// the field.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (modbusClient is not null)
            {
                modbusClient.Dispose();
                modbusClient = null;
            }
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Nie zmieniaj tego kodu. Umieść kod czyszczący w metodzie „Dispose(bool disposing)”
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private bool disposedValue = false;

    #endregion
}
