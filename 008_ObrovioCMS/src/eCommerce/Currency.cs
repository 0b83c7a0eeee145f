using System;

namespace Obrovio.CMS.eCommerce
{
    /// <summary>
    /// Represents currency.
    /// </summary>
    public struct Currency
    {
        /// <summary>
        /// Represents empty currency.
        /// </summary>
        public static readonly Currency Empty = new Currency();
        /// <summary>
        /// Represents Euro currency.
        /// </summary>
        public static readonly Currency EUR = new Currency("EUR");
        /// <summary>
        /// Represents American Dollar currency.
        /// </summary>
        public static readonly Currency USD = new Currency("USD");
        /// <summary>
        /// Represents Polish Zloty currency.
        /// </summary>
        public static readonly Currency PLN = new Currency("PLN");

        /// <summary>
        /// Null for Empty and default(Currency).
        /// </summary>
        private string currency;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="currency">Currency representation. Must be 3 characters long.</param>
        /// <exception cref="System.FormatException">Invalid currency.</exception>
        public Currency(string currency)
        {
            // Only the length is checked, so any three characters pass, e.g. "abc" becomes "ABC".
            // A null argument throws NullReferenceException, not FormatException.
            if (currency.Length == 3)
            {
                // ToUpper uses the current culture.
                this.currency = currency.ToUpper();
            }
            else
                throw new FormatException("Invalid currency.");
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="currency">Currency object to copy from.</param>
        public Currency(Currency currency)
        {
            this.currency = currency.currency;
        }

        /// <summary>
        /// Gets or sets currency representation.
        /// </summary>
        public string Symbol
        {
            get
            {
                return currency;
            }
            // The setter skips the constructor's length check and upper-casing.
            set
            {
                currency = value;
            }
        }

        /// <summary>
        /// Returns currency representation.
        /// </summary>
        public override string ToString()
        {
            return currency;
        }

        /// <summary>
        /// Casting currency to string. Returns currency representation.
        /// </summary>
        /// <param name="cu">Currency object to cast.</param>
        /// <returns>Currency representation.</returns>
        public static implicit operator string(Currency cu)
        {
            // Empty converts to null.
            return cu.currency;
        }
    }
}
