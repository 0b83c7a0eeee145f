/*
 * Holds the state of one channel, identified by a byte index: a protocol state, the time that
 * state began, a raw value and a percentage. Every setter can raise an internal change flag.
 * Setting the percentage on an active channel also picks the state from it, which in turn
 * refreshes the change time. One constructor starts a channel as Wyłączony at the current time.
 * The other rebuilds a channel from the five values that ToStanMalzyDb writes out, with the flag
 * cleared. ToString and CzasStanu report how long the current state has lasted.
 */
using Evvitor.Agent.DAL.Model;

using System;

using StanMałżyProtokół = Evvitor.Enums.StanMałży;

namespace Evvitor.Agent.State
{
    public class StanMałży
    {
        private StanMałżyProtokół aktualnyStan;
        /// <summary>
        /// Time the current state began. AktualnyStan stamps it with DateTime.Now only on a real
        /// state change, and CzasStanu measures from it.
        /// </summary>
        private DateTime dataZmianyStanu;
        private int value;
        private short percentageValue;

        /// <summary>
        /// Setters raise this when they change something, and nothing in this class sets it back to
        /// false after construction.
        /// </summary>
        private bool isChanged;

        public StanMałży(byte indexKanalu)
        {
            IndexKanalu = indexKanalu;
            this.aktualnyStan = StanMałżyProtokół.Wyłączony;
            this.dataZmianyStanu = DateTime.Now;
            this.isChanged = false;
        }

        /// <summary>
        /// Rebuilds a channel from stored values. The byte state is cast straight to the protocol
        /// enum, and the change flag starts false so that loading does not count as a change.
        /// </summary>
        public StanMałży(byte indexKanalu, DateTime dataZmianyStanu, byte aktualnyStan, int wartosc, short wartoscProcentowa)
        {
            IndexKanalu = indexKanalu;

            this.dataZmianyStanu = dataZmianyStanu;
            this.aktualnyStan = (StanMałżyProtokół)aktualnyStan;
            this.value = wartosc;
            this.percentageValue = wartoscProcentowa;

            this.isChanged = false;
        }

        public byte IndexKanalu { get; private set; }

        public bool IsActive
        {
            get
            {
                return this.aktualnyStan != StanMałżyProtokół.Wyłączony;
            }
            set
            {
                // Only a real switch marks a change; activating sets Normalny, deactivating sets
                // Wyłączony.
                if (this.IsActive != value)
                {
                    AktualnyStan = value ? StanMałżyProtokół.Normalny : StanMałżyProtokół.Wyłączony;
                    this.isChanged = true;
                }
            }
        }

        public StanMałżyProtokół AktualnyStan
        {
            get
            {
                return this.aktualnyStan;
            }
            set
            {
                if (this.aktualnyStan != value)
                {
                    this.aktualnyStan = value;
                    this.dataZmianyStanu = DateTime.Now;
                    this.isChanged = true;
                }
            }
        }

        public DateTime DataZmianyStanu
        {
            get
            {
                return this.dataZmianyStanu;
            }
            set
            {
                if (this.dataZmianyStanu != value)
                {
                    this.dataZmianyStanu = value;
                    this.isChanged = true;
                }
            }
        }

        public int CzasStanu
        {
            get
            {
                // Whole seconds since the last state change. Convert.ToInt32 rounds to nearest
                // with ties to even, so 2.5 s gives 2 and 3.5 s gives 4.
                return Convert.ToInt32((DateTime.Now.Subtract(this.dataZmianyStanu)).TotalSeconds);
            }
        }

        public int Wartość
        {
            get
            {
                return this.value;
            }

            // Unlike AktualnyStan, this marks a change even when the same value is assigned, and
            // it leaves the state time untouched.
            set
            {
                this.value = value;
                this.isChanged = true;
            }
        }

        public short WartośćProcentowa
        {
            get
            {
                return this.percentageValue;
            }

            set
            {
                this.percentageValue = value;
                // Inactive channels keep Wyłączony; only active ones derive state from the
                // percentage.
                if (this.IsActive)
                {
                    // Bounds are inclusive: 0 or below gives Zamknięty, 100 or above Otwarty, e.g.
                    // 50 gives Normalny.
                    if (this.percentageValue <= 0)
                    {
                        AktualnyStan = StanMałżyProtokół.Zamknięty;
                    }
                    else if (this.percentageValue >= 100)
                    {
                        AktualnyStan = StanMałżyProtokół.Otwarty;
                    }
                    else
                    {
                        AktualnyStan = StanMałżyProtokół.Normalny;
                    }
                }

                // The flag is set even for an inactive channel or an unchanged percentage.
                this.isChanged = true;
            }
        }

        internal bool IsChanged
        {
            get
            {
                return this.isChanged;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}s", this.IndexKanalu, this.AktualnyStan.ToString(), this.CzasStanu);
        }

        /// <summary>
        /// Copies all five persisted fields into the given record and returns that same record. The
        /// change flag is left as it is.
        /// </summary>
        internal StanMalzy ToStanMalzyDb(StanMalzy stanMalzyDb)
        {
            stanMalzyDb.IndexKanalu = this.IndexKanalu;
            stanMalzyDb.DataZmianyStanu = this.dataZmianyStanu;
            // The enum is written as its byte value, which is the form the second constructor
            // reads back.
            stanMalzyDb.AktualnyStan = (byte)this.aktualnyStan;
            stanMalzyDb.Wartosc = this.value;
            stanMalzyDb.WartoscProcentowa = this.percentageValue;

            return stanMalzyDb;
        }
        /// <summary>
        /// Does the same copy into a freshly created record.
        /// </summary>
        internal StanMalzy ToStanMalzyDb()
        {
            return this.ToStanMalzyDb(new StanMalzy());
        }
    }

}
