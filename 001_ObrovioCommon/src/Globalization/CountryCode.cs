/*
 * Holds a validated two-letter country code in upper case. It offers ready-made PL, GB and US
 * values and an Empty default whose code is null, and it resolves the code to its Country through
 * WorldCountries.
 */
namespace Obrovio.Common.Globalization
{

    public struct CountryCode
    {

        public static readonly CountryCode Empty;
        public static readonly CountryCode PL;
        public static readonly CountryCode GB;
        public static readonly CountryCode US;

        private readonly string countryCode;

        /// <summary>
        /// Building PL, GB and US validates each of them, so the first use of this type reaches the
        /// WorldCountries instance.
        /// </summary>
        static CountryCode()
        {
            Empty = default(CountryCode);
            PL = new CountryCode("PL");
            GB = new CountryCode("GB");
            US = new CountryCode("US");
        }

        /// <summary>
        /// Example: "pl" passes the length check, is looked up upper-cased and is stored as "PL".
        /// "POL" or an unknown pair throws ArgumentException.
        /// </summary>
        public CountryCode(string countryCode)
        {
            if (countryCode.Length == 2 && Singleton<WorldCountries>.Instance[countryCode] != null)
            {
                this.countryCode = countryCode.ToUpper();
            }
            else
                throw new System.ArgumentException("Invalid country code.");
        }

        public CountryCode(CountryCode countryCode)
        {
            this.countryCode = countryCode.countryCode;
        }


        public string Code
        {
            get { return countryCode; }
        }

        public Country Country
        {
            get
            {
                return Singleton<WorldCountries>.Instance[countryCode];
            }
        }


        public override string ToString()
        {
            return countryCode;
        }


        public static implicit operator string(CountryCode cc)
        {
            return cc.countryCode;
        }

    }
}
