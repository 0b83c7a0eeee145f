/*
 * Drives one Modbus device on a serial port through a driver made by a factory. It reads fixed
 * holding-register blocks into typed objects and writes settings and digital outputs back. Every
 * register read or write first calls EnsureConnected, which retries Connect, and then retries the
 * operation itself using the counts and waits from the config. Static FuncDefinition entries
 * describe each block, and their ReadFunction builds the result object from the raw values.
 * Outputs in register 52 are changed by reading block 51–53, setting one bit and writing the whole
 * register back. Many public methods block on async work through .Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AMWD.Modbus.Common.Structures;
using Microsoft.Extensions.Logging;
using Evvitor.Controller.Driver;
using Evvitor.Controller.ModBus;
using Obrovio.Common;

namespace Evvitor.Controller
{

    /// <summary>
    /// Disposable because it owns the driver that Connect creates.
    /// </summary>
    public class Sterownik : IDisposable
    {
        /// <summary>
        /// Highest channel index. Channels run from 0 to 16 inclusive, so there are 17 settings
        /// blocks.
        /// </summary>
        public const int MaxKanal = 16;

        /// <summary>
        /// Created lazily by Connect and reused afterwards. It is null before the first connect and
        /// after Dispose.
        /// </summary>
        private IModBusDriver modbusClient;
        private IModBusDriverFactory modBusDriverFactory;
        private ISterownikConfig sterownikConfig;
        private ILogger logger;
        private bool disposedValue;

        /// <summary>
        /// Describes one holding-register block: its first address, how many registers it spans,
        /// and how the raw values become a typed object.
        /// </summary>
        protected class FuncDefinition
        {
            public ushort StartAddress;
            public ushort Length;
            public bool IsWritable;
            public Func<IEnumerable<ushort>, object> ReadFunction;
        }

        /// <summary>
        /// Covers registers 0 to 33.
        /// </summary>
        private static readonly FuncDefinition Odczyt = new()
        {
            StartAddress = 0,
            Length = 34,
            IsWritable = false,
            #region FuncDefinition.ReadFunction
            ReadFunction = (value) => new Odczyt(value.ToArray())
            #endregion
        };
        /// <summary>
        /// Covers registers 34 to 49, directly after the reading block.
        /// </summary>
        private static readonly FuncDefinition StatusKanalow = new()
        {
            StartAddress = 34,
            Length = 16,
            IsWritable = false,
            #region FuncDefinition.ReadFunction
            ReadFunction = (value) => new StatusKanalow(value.ToArray())
            #endregion
        };
        /// <summary>
        /// Settings for one channel: 8 registers. Channel n starts at 256 + n*8, so channel 16
        /// starts at 384 and the 17 blocks end at 391, just before Parametry.
        /// </summary>
        private static readonly FuncDefinition NastawyKanalu = new()
        {
            StartAddress = 256,
            Length = 8,
            IsWritable = true,
            #region FuncDefinition.ReadFunction
            ReadFunction = (value) => new Nastawy(value.ToArray())
            #endregion
        };
        /// <summary>
        /// Covers registers 392 to 407.
        /// </summary>
        private static readonly FuncDefinition Parametry = new()
        {
            StartAddress = 392,
            Length = 16,
            IsWritable = true,
            #region FuncDefinition.ReadFunction
            ReadFunction = (value) => new Parametry(value.ToArray())
            #endregion
        };
        /// <summary>
        /// Covers registers 512 to 528. Its ReadFunction receives the raw sequence rather than an
        /// array.
        /// </summary>
        private static readonly FuncDefinition Wersja = new()
        {
            StartAddress = 512,
            Length = 17,
            IsWritable = true,
            #region FuncDefinition.ReadFunction
            ReadFunction = (value) => new Wersja(value)
            #endregion
        };
        /// <summary>
        /// Covers registers 51 to 53. This block includes register 52, which the lamp, buzzer, pump
        /// and valve methods read and rewrite.
        /// </summary>
        private static readonly FuncDefinition RejestryCyfrowe = new()
        {
            StartAddress = 51,
            Length = 3,
            IsWritable = true,
            #region FuncDefinition.ReadFunction
            ReadFunction = (value) => new RejestryCyfrowe(value)
            #endregion
        };

        public string ComPort => sterownikConfig.ComPort;
        
        /// <summary>
        /// Inicjalizacja instacji sterownika
        /// </summary>
        /// <param name="sterownikConfig"></param>
        /// <param name="logger"></param>
        public Sterownik(ISterownikConfig sterownikConfig, ILogger logger)
        {
            this.sterownikConfig = sterownikConfig;
            // Uses the default ModBusDriverFactory. The second constructor accepts any
            // IModBusDriverFactory instead.
            this.modBusDriverFactory = new ModBusDriverFactory();
            this.logger = logger;
        }

        /// <summary>
        /// Inicjalizacja instacji sterownika
        /// </summary>
        /// <param name="modBusDriverFactory"></param>
        /// <param name="sterownikConfig"></param>
        /// <param name="logger"></param>
        public Sterownik(IModBusDriverFactory modBusDriverFactory, ISterownikConfig sterownikConfig, ILogger logger)
        {
            this.sterownikConfig = sterownikConfig;
            this.modBusDriverFactory = modBusDriverFactory;
            this.logger = logger;
        }

        /// <summary>
        /// Unit address sent with every request. It is read from the config on each use.
        /// </summary>
        private byte DeviceId => sterownikConfig.DeviceId;

        /// <summary>
        /// Sprawdza czy jest połączenie z portem i w przypadku zerwania lub braku połączenia próbuje połączyć się z portem com
        /// </summary>
        /// <returns></returns>
        protected async Task EnsureConnected()
        {
            int current = -1;

            // Does nothing when already connected. Otherwise it calls Connect up to
            // ConnectRetryCountBeforeFailure times.
            if (!IsConnected)
            {
                current = 0;

                while (current < sterownikConfig.ConnectRetryCountBeforeFailure)
                {
                    await this.Connect();

                    // Thread.Sleep blocks the calling thread instead of yielding. It gives the
                    // port ConnectWaitMs to come up before the connection check.
                    if (sterownikConfig.ConnectWaitMs > 0)
                        Thread.Sleep(sterownikConfig.ConnectWaitMs);

                    if (IsConnected)
                        return;

                    current++;
                }

                // Reached only after every attempt has failed. If the driver's connect task
                // faulted, its innermost exception is thrown: Task.Exception is an
                // AggregateException, and the loop unwraps it down to the root exception. If the
                // task did not fault, the method returns without a connection and the caller goes
                // on to issue its request.
                if (modbusClient.ConnectingTask is not null && modbusClient.ConnectingTask.Status == TaskStatus.Faulted)
                {
                    Exception exception = modbusClient.ConnectingTask.Exception;
                    Exception exceptionVar = exception;
                    while (exception is not null)
                    {
                        exceptionVar = exception;
                        exception = exception.InnerException;
                    }

                    if (exceptionVar is not null)
                        throw exceptionVar;
                }
            }
        }

        /// <summary>
        /// Funkcja czyta rejestry ModBus Holding Register
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="address"></param>
        /// <param name="length"></param>
        /// <returns>Listę wartości</returns>
        protected async Task<IEnumerable<ushort>> InternalRead(byte deviceId, ushort address, ushort length)
        {
            // Tries up to ReadRetryCountBeforeFailure times, and with a count of 0 it makes no
            // request. A null response while still connected stops retrying at once. A null
            // response after the link dropped loops back to reconnect.
            var current = -2;

            current = 0;
            while (current < sterownikConfig.ReadRetryCountBeforeFailure)
            {
                await this.EnsureConnected();

                // Each pass reconnects if needed before issuing the read, so a link lost between
                // attempts is restored on the next pass.
                var output = await modbusClient.ReadHoldingRegisters(deviceId, address, length);
                if (output == null)
                {
                    if (sterownikConfig.ReadWaitMs > 0)
                        Thread.Sleep(sterownikConfig.ReadWaitMs);

                    if (IsConnected)
                        break;
                }
                else
                {
                    // Returns only the register values, projected lazily from the response
                    // objects.
                    return output.Select(o => o.RegisterValue);
                }

                current++;
            }

            // An empty sequence signals failure. Callers and ReadFunction receive it instead of an
            // exception.
            return Array.Empty<ushort>();
        }

        /// <summary>
        /// Funkcja czyta rejestry ModBus Holding Register
        /// </summary>
        /// <param name="func"></param>
        /// <param name="offset"></param>
        /// <returns>Zwraca obiekt ModBus w zależności od tego jaki ReadFunction został przekazany.</returns>
        protected async Task<object> InternalRead(FuncDefinition func, ushort offset = 0)
        {
            // The offset shifts the block. For example, channel 2 settings are read from 256 + 16
            // = 272 for 8 registers.
            var value = await InternalRead(DeviceId, (ushort)(func.StartAddress + offset), func.Length);

            // ReadFunction runs even after a failed read, so the typed constructor is handed an
            // empty array.
            return func.ReadFunction(value);
        }

        /// <summary>
        /// Funkcja do zapisu pojedynczego rejestru Holding Register
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="address"></param>
        /// <param name="valueToWrite"></param>
        /// <returns></returns>
        protected async Task<bool> InternalWrite(byte deviceId, ushort address, ushort valueToWrite)
        {
            // Writes reuse the read retry count and wait. The loop retries after each false result
            // and returns the first true; it returns false when attempts run out or when the count
            // is 0.
            for (int current = 0; current < sterownikConfig.ReadRetryCountBeforeFailure; current++)
            {
                await EnsureConnected();

                bool output = await modbusClient.WriteHoldingRegister(deviceId, address, valueToWrite);

                if (output == false)
                {
                    if (sterownikConfig.ReadWaitMs > 0)
                        Thread.Sleep(sterownikConfig.ReadWaitMs);
                }
                else return output;
            }

            return false;
        }

        /// <summary>
        /// Funkcja do zapisu pojedynczego rejestru
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="address"></param>
        /// <param name="valueToWrite"></param>
        /// <returns></returns>
        protected async Task<bool> InternalWriteRegister(byte deviceId, ushort address, ushort valueToWrite)
        {
            // Same retry loop, but it sends a one-element list through WriteRegisters instead of
            // WriteHoldingRegister. The register-52 setters use this path.
            for (int current = 0; current < sterownikConfig.ReadRetryCountBeforeFailure; current++)
            {
                await EnsureConnected();

                // Register 52 is addressed directly; the cast is a no-op because address is
                // already ushort.
                var modbusRegister = new ModbusObject()
                {
                    Address = (ushort)address,
                    Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister,
                    RegisterValue = valueToWrite
                };

                List<ModbusObject> registers = new(1);
                registers.Add(modbusRegister);
                bool output = await modbusClient.WriteRegisters(deviceId, registers);

                if (output == false)
                {
                    if (sterownikConfig.ReadWaitMs > 0)
                        Thread.Sleep(sterownikConfig.ReadWaitMs);
                }
                else return output;
            }

            return false;
        }

        /// <summary>
        /// Same retry loop for several registers in one call. The autocalibration and channel-type
        /// methods send their register pairs through here.
        /// </summary>
        protected async Task<bool> InternalWriteRegisters(byte deviceId, List<ModbusObject> registers)
        {
            for (int current = 0; current < sterownikConfig.ReadRetryCountBeforeFailure; current++)
            {
                await EnsureConnected();

                bool output = await modbusClient.WriteRegisters(deviceId, registers);

                if (output == false)
                {
                    if (sterownikConfig.ReadWaitMs > 0)
                        Thread.Sleep(sterownikConfig.ReadWaitMs);
                }
                else return output;
            }

            return false;
        }

        // -- Own public methods Start

        /// <summary>
        /// Łączenie oraz tworzenie połączenia sterownika
        /// </summary>
        /// <returns></returns>
        public async Task Connect()
        {
            // The driver is built once per instance from the configured port. Later calls reuse it
            // and call its Connect only when it reports that it is disconnected.
            if (modbusClient is null)
            {
                modbusClient = this.modBusDriverFactory.GetModBusDriver(sterownikConfig.ComPort, logger);
            }
            if (modbusClient.IsConnected == false)
            {
                await this.modbusClient.Connect();
            }
        }

        /// <summary>
        /// Czy port jest podłączony i czy są poprawne wszystkie wymagane parametry
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // False before the first Connect and after Dispose.
                if (modbusClient is null) return false;

                return modbusClient.IsConnected;
            }
        }

        // -- Own public methods End

        /// <summary>
        /// Zwykle przyporządkowane pin 0 rejestru 52 dla lampy rural
        /// Pin 0
        /// </summary>
        /// <param name="rejestryCyfrowe"></param>
        /// <returns></returns>
        public bool Lampa_Get(RejestryCyfrowe rejestryCyfrowe = null)
        {
            // A caller can pass a block it has already read, which the setters do to avoid a
            // second read.
            if (rejestryCyfrowe is null)
                rejestryCyfrowe = GetRejestryCyfrowe();

            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;

            // The pin is remapped by PreparePinForReadR52 before indexing. A cleared bit reads as
            // on (true), and a set bit reads as off.
            return rejestryCyfrowe.WejściaWyjścia[PreparePinForReadR52(sterownikConfig.LampModBusPin)] == false;
        }

        /// <summary>
        /// Zwykle przyporządkowane pin 0 rejestru 52 dla lampy rural
        /// Pin 0
        /// </summary>
        /// <param name="stan"></param>
        /// <returns></returns>
        public bool Lampa_Set(bool stan)
        {
            // The setters share one pattern. Each reads block 51–53 and returns false when no I/O
            // bits came back. It returns true without writing when the state already matches;
            // otherwise it rebuilds register 52 and writes it.
            var rejestryCyfrowe = GetRejestryCyfrowe();
            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;

            // Passes the block just read so the comparison uses the same snapshot that is modified
            // below.
            if (stan == Lampa_Get(rejestryCyfrowe)) return true; //Nie wymaga zmiany

            // Unlike the read, the bit is indexed by the configured pin directly in the array from
            // ToggleRegister52Bytes. It is stored inverted, so turning the output on writes false.
            var bools = rejestryCyfrowe.ToggleRegister52Bytes();
            bools[sterownikConfig.LampModBusPin] = !stan;

            // Packs the bits back into one register value. Bits other than the lamp pin keep the
            // values just read.
            var value = bools.ToUInt16();
            //dodanie nowego rejestrucyfrowego
            return InternalWriteRegister(DeviceId, 52, value).Result;
        }

        /// <summary>
        /// Zwykle przyporządkowane pin 6 rejestru 52 dla buzzer
        /// Pin 3
        /// </summary>
        /// <param name="rejestryCyfrowe"></param>
        /// <returns></returns>
        public bool Dzwiek_Get(RejestryCyfrowe rejestryCyfrowe = null)
        {
            if (rejestryCyfrowe is null)
                rejestryCyfrowe = GetRejestryCyfrowe();

            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;
            // Same inverted, remapped read as Lampa_Get, but using BuzzerModBusPin.
            return rejestryCyfrowe.WejściaWyjścia[PreparePinForReadR52(sterownikConfig.BuzzerModBusPin)] == false;
        }

        /// <summary>
        /// Zwykle przyporządkowane pin 6 rejestru 52 dla buzzer
        /// Pin 3
        /// </summary>
        /// <param name="stan"></param>
        /// <returns></returns>
        public bool Dzwiek_Set(bool stan)
        {
            var rejestryCyfrowe = GetRejestryCyfrowe();
            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;

            if (stan == Dzwiek_Get(rejestryCyfrowe)) return true; //Nie wymaga zmiany

            var bools = rejestryCyfrowe.ToggleRegister52Bytes();
            // Only the buzzer bit changes, and it is stored inverted like the lamp bit.
            bools[sterownikConfig.BuzzerModBusPin] = !stan;

            var value = bools.ToUInt16();
            //dodanie nowego rejestrucyfrowego
            return InternalWriteRegister(DeviceId, 52, value).Result;
        }

        /// <summary>
        /// Zwykle przyporządkowane pin 7 rejestru 52 dla smart servo
        /// Pin 2
        /// </summary>
        /// <param name="rejestryCyfrowe"></param>
        /// <returns></returns>
        public bool Pompa_Get(RejestryCyfrowe rejestryCyfrowe = null)
        {
            if (rejestryCyfrowe is null)
                rejestryCyfrowe = GetRejestryCyfrowe();

            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;

            // Same inverted, remapped read as Lampa_Get, but using PumpModBusPin.
            return rejestryCyfrowe.WejściaWyjścia[PreparePinForReadR52(sterownikConfig.PumpModBusPin)] == false;
        }

        /// <summary>
        /// Zwykle przyporządkowane pin 7 rejestru 52 dla smart servo
        /// Pin 2
        /// </summary>
        /// <param name="stanPompy"></param>
        /// <returns></returns>
        public bool Pompa_Set(bool stanPompy)
        {
            var rejestryCyfrowe = GetRejestryCyfrowe();
            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;

            if (stanPompy == Pompa_Get(rejestryCyfrowe)) return true; //Nie wymaga zmiany

            var bools = rejestryCyfrowe.ToggleRegister52Bytes();
            // Only the pump bit changes, and it is stored inverted.
            bools[sterownikConfig.PumpModBusPin] = !stanPompy;

            var value = bools.ToUInt16();
            //dodanie nowego rejestru cyfrowego
            return InternalWriteRegister(DeviceId, 52, value).Result;
        }

        /// <summary>
        /// Zwykle przyporządkowane pin 8 rejestru 52 dla smart servo
        /// Pin 1
        /// </summary>
        /// <param name="rejestryCyfrowe"></param>
        /// <returns></returns>
        public bool Zawor_Get(RejestryCyfrowe rejestryCyfrowe = null)
        {
            if (rejestryCyfrowe is null)
                rejestryCyfrowe = GetRejestryCyfrowe();

            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;

            // Same inverted, remapped read as Lampa_Get, but using ValveModBusPin.
            return rejestryCyfrowe.WejściaWyjścia[PreparePinForReadR52(sterownikConfig.ValveModBusPin)] == false;
        }

        /// <summary>
        /// Zwykle przyporządkowane pin 8 rejestru 52 dla smart servo
        /// Pin 1
        /// </summary>
        /// <param name="stanLampy"></param>
        /// <returns></returns>
        public bool Zawor_Set(bool stanLampy)
        {
            var rejestryCyfrowe = GetRejestryCyfrowe();
            if (rejestryCyfrowe.WejściaWyjścia is null)
                return false;

            if (stanLampy == Zawor_Get(rejestryCyfrowe)) return true; //Nie wymaga zmiany

            var bools = rejestryCyfrowe.ToggleRegister52Bytes();
            // Only the valve bit changes, and it is stored inverted.
            bools[sterownikConfig.ValveModBusPin] = !stanLampy;

            ushort value = bools.ToUInt16();
            //dodanie nowego rejestrucyfrowego
            return InternalWriteRegister(DeviceId, 52, value).Result;
        }

        /// <summary>
        /// Pobranie całości odczytu z ModBus. Pobiera wartości od 0 do 33
        /// </summary>
        /// <returns></returns>
        public Odczyt Odczyt_Get() => InternalRead(Odczyt).Result as Odczyt;

        /// <summary>
        /// Pobranie całości parametrów z ModBus. Pobiera wartości 16 rejestrów
        /// </summary>
        /// <returns></returns>
        public async Task<Parametry> Parametry_Get() => await InternalRead(Parametry) as Parametry;

        /// <summary>
        /// Pobranie nastawy kanału 0-16
        /// </summary>
        /// <param name="kanal"></param>
        /// <returns></returns>
        public async Task<Nastawy> Nastawy_Get(ushort kanal)
        {
            Nastawy nastawy = null;

            // kanal is unsigned, so only the upper bound matters. Above 16 the method returns null
            // without sending any request.
            if (kanal >= 0 && kanal <= MaxKanal)
            {
                // The offset is kanal times 8; for example, channel 3 reads from 256 + 24 = 280.
                // The zero branch gives the same 0 as the product.
                ushort offset = kanal == 0 ? (ushort)0 : (ushort)(kanal * NastawyKanalu.Length);
                nastawy = await InternalRead(NastawyKanalu, offset) as Nastawy;
            }

            return nastawy;
        }

        /// <summary>
        /// Pobranie wszystkich nastaw kanałów 0-16
        /// </summary>
        /// <returns></returns>
        public Nastawy[] Nastawy_GetAll() => Enumerable.Range(0, MaxKanal + 1).Select(i => Nastawy_Get((ushort)i)).ToArray().Select(a => a.Result).ToArray();

        /// <summary>
        /// Pobranie statusów kanałów
        /// </summary>
        /// <returns></returns>
        public StatusKanalow StatusKanalow_Get() => InternalRead(StatusKanalow).Result as StatusKanalow;

        /// <summary>
        /// Pobranie wersji sterownika
        /// </summary>
        /// <returns></returns>
        public Wersja Wersja_Get() => InternalRead(Wersja).Result as Wersja;

        /// <summary>
        /// Odczyt wartości z podanego rejestru
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public async Task<ushort> ReadRegistry(ushort address)
        {
            // Reads a single register at the given address.
            var response = await InternalRead(DeviceId, address, 1);

            // A failed read yields an empty sequence, so 0 is returned and cannot be told apart
            // from a real 0.
            return response.FirstOrDefault();
        }

        /// <summary>
        /// Odczyt wartości z podanego rejestru
        /// </summary>
        /// <param name="address"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public async Task<IEnumerable<ushort>> ReadRegistry(ushort address, ushort length) => await InternalRead(DeviceId, address, length);

        /// <summary>
        /// Pobranie rejestrów cyfrowych
        /// </summary>
        /// <returns></returns>
        public RejestryCyfrowe GetRejestryCyfrowe() => InternalRead(RejestryCyfrowe).Result as RejestryCyfrowe;

        /// <summary>
        /// Pin 0-7 to 8-15 oraz pin 8-15 to 0-7
        /// </summary>
        /// <param name="pin"></param>
        /// <returns></returns>
        private static int PreparePinForReadR52(int pin)
        {
            // Swaps the byte halves of the pin index: 0 becomes 8, 7 becomes 15, 8 becomes 0, and
            // 15 becomes 7.
            return pin <= 7 ? pin + 8 : pin - 8;
        }

        /// <summary>
        /// Ustawienie rejestrów odpowiedzialnych za kanał <paramref name="channelName"/> na <paramref name="zmax_value"/> oraz <paramref name="zmin_value"/> odpowiednio
        /// </summary>
        /// <param name="channelName">SLS[1-8]</param>
        /// <param name="zmin_value"></param>
        /// <param name="zmax_value"></param>
        /// <returns></returns>
        public bool Autocalibration_SetMinMaxValues(string channelName, ushort zmin_value, ushort zmax_value)
        {
            // Offset 4 inside a settings block, which is address 260 before the channel shift.
            ushort startAddress = (ushort)(NastawyKanalu.StartAddress + 4); // Steruje automatycznymi limitami

            // Only a three-character name is accepted. Its last character is parsed as the channel
            // digit, and a non-digit makes Convert.ToUInt16 throw.
            if (channelName.Length == 3)
            {
                ushort channelNumber = System.Convert.ToUInt16(channelName.Last().ToString());
                if (channelNumber < 1 || channelNumber > 8)
                {
                    return false; // Tylko dot kanałów 1-8 w przyrostach co "8"
                }
                // For example, a name ending in 3 gives 260 + 3*8 = 284, with the maximum written
                // at 284 and the minimum at 285.
                startAddress += (ushort)(channelNumber * NastawyKanalu.Length);
            }
            else
            {
                return false; // Nie dozwolone pola
            }

            // Both values go in one call, with the maximum first at the lower address.
            List<ModbusObject> registers = new(2);


            var wartoscMaksymalnaRegister = new ModbusObject()
            {
                Address = (ushort)startAddress,
                Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister,
                RegisterValue = zmax_value
            };
            registers.Add(wartoscMaksymalnaRegister);

            var wartoscMinimalnaRegister = new ModbusObject()
            {
                Address = (ushort)(startAddress + 1),
                Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister,
                RegisterValue = zmin_value
            };
            registers.Add(wartoscMinimalnaRegister);

            // Blocks until the write finishes and returns its success.
            return this.InternalWriteRegisters(DeviceId, registers).Result;
        }
        
        /// <summary>
        /// Ustawienie typu kanału <paramref name="pin"/> na przepływ oraz kanału <paramref name="pinToDisable"/> na inne
        /// </summary>
        /// <param name="pin">Kanał 9-16</param>
        /// <param name="pinToDisable"></param>
        /// <returns></returns>
        public bool Przepływomierz_SetType(ushort pin, ushort? pinToDisable)
        {
            try
            {
                // Channels below 9 are rejected. Above 16, Nastawy_Get returns null, the property
                // access throws, and the catch returns false.
                if (pin < 9)
                {
                    return false; // Tylko dot kanałów 9-16 w przyrostach co "8"
                }
                // The type register is at offset 7 in the channel block; for channel 9 that is 256
                // + 7 + 72 = 335.
                ushort channelAdr = (ushort)(NastawyKanalu.StartAddress + 7 + (pin * NastawyKanalu.Length));
                // Reads the current settings so that the written value is built from the existing
                // TypPomiaru with only Typ replaced.
                var ourChannel = Nastawy_Get(pin).Result;

                ourChannel.TypPomiaru.Typ = TypKanalow.Przepływ;

                List<ModbusObject> registers = new();


                var ourTypRegister = new ModbusObject()
                {
                    Address = channelAdr,
                    Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister,
                    RegisterValue = ourChannel.TypPomiaru.ToUShort()
                };
                registers.Add(ourTypRegister);


                // A second channel is switched to Inne only when one is given and it is above 8.
                // Otherwise only one register is written.
                if (pinToDisable.HasValue && pinToDisable.Value > 8)
                {
                    var addressToDisable = (ushort)(NastawyKanalu.StartAddress + 7 + (pinToDisable.Value * NastawyKanalu.Length));
                    var ourChannelDisable = Nastawy_Get((ushort)pinToDisable).Result;
                   ourChannelDisable.TypPomiaru.Typ = TypKanalow.Inne;


                    var ourTypDisableRegister = new ModbusObject()
                    {
                        Address = addressToDisable,
                        Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister,
                        RegisterValue = ourChannelDisable.TypPomiaru.ToUShort()
                    };
                    registers.Add(ourTypDisableRegister);

                }

                // Both registers are sent in a single WriteRegisters call.
                return this.InternalWriteRegisters(DeviceId, registers).Result;
            }
            catch (Exception)
            {
                // Any exception becomes false, including a connect failure rethrown by
                // EnsureConnected and wrapped by .Result.
                return false;
            }
        }
        
        /// <summary>
        /// Ustawienie typu kanału <paramref name="pin"/> na temperaturę oraz kanału <paramref name="pinToDisable"/> na inne
        /// </summary>
        /// <param name="pin">Kanał 9-16</param>
        /// <param name="pinToDisable"></param>
        /// <returns></returns>
        public bool Termometr_SetType(ushort pin, ushort? pinToDisable)
        {
            try
            {
                // Same steps as Przepływomierz_SetType, except that the channel type becomes
                // Temperatura.
                if (pin < 9)
                {
                    return false; // Tylko dot kanałów 9-16 w przyrostach co "8"
                }
                // For channel 16 this is 256 + 7 + 128 = 391, the last register of the settings
                // blocks.
                var channelAddress = (ushort)(NastawyKanalu.StartAddress + 7 + (pin * NastawyKanalu.Length));
                var ourChannel = Nastawy_Get(pin).Result;

                ourChannel.TypPomiaru.Typ = TypKanalow.Temperatura;

                List<ModbusObject> registers = new();


                var ourTypRegister = new ModbusObject()
                {
                    Address = channelAddress,
                    Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister,
                    RegisterValue = ourChannel.TypPomiaru.ToUShort()
                };
                registers.Add(ourTypRegister);


                // The same rule applies here: only a given channel above 8 is switched to Inne.
                if (pinToDisable.HasValue && pinToDisable.Value > 8)
                {
                    var addressToDisable = (ushort)(NastawyKanalu.StartAddress + 7 + (pinToDisable.Value * NastawyKanalu.Length));
                    var ourChannelDisable = Nastawy_Get((ushort)pinToDisable).Result;
                    ourChannelDisable.TypPomiaru.Typ = TypKanalow.Inne;


                    var ourTypDisableRegister = new ModbusObject()
                    {
                        Address = addressToDisable,
                        Type = AMWD.Modbus.Common.ModbusObjectType.HoldingRegister,
                        RegisterValue = ourChannelDisable.TypPomiaru.ToUShort()
                    };
                    registers.Add(ourTypDisableRegister);

                }

                // Sends one or two registers in a single call and blocks for the result.
                return this.InternalWriteRegisters(DeviceId, registers).Result;
            }
            catch (Exception)
            {
                // Any exception, including a null settings block or a connect failure, becomes
                // false.
                return false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls dispose the driver only once.
            if (!disposedValue)
            {
                if (modbusClient is not null)
                {
                    modbusClient.Dispose();
                    // Clearing the field makes IsConnected false, and a later Connect would build
                    // a new driver.
                    modbusClient = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
