using System;


using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.CMS.DAL;
using Obrovio.CMS.eCommerce;
using static Obrovio.CMS.Settings.Configuration;

namespace Obrovio.CMS.eCommerce
{
	#region eComManager
	/// <summary>
	/// eComManager Object.manages all data in eCommerce Domain
	/// </summary>
	///
	public class eComManager : Singleton<eComManager>
	{
		#region Variables

		#region Private

		/// <summary>
		/// Stays null when eCommerce is disabled at construction, so Currencies then returns null.
		/// </summary>
		Dictionary<Currency, CurrencyItem> currencyDict;
		List<CurrencyItem> currencyItems;
		#endregion

		#endregion

		#region Properties

		public Dictionary<Currency, CurrencyItem> Currencies
		{
			get{ return this.currencyDict; }
		}

		/// <summary>
		/// Whether eCommerce is switched on in the application settings.
		/// </summary>
		public bool Enabled
		{
            get { return AppSettings.eCommerceEnabled.Value; }
		}

		#endregion

		#region Methods

		public eComManager()
		{
			this.currencyItems = new List<CurrencyItem>();

			// The setting is read once here; switching it on later does not load currencies in
			// this instance.
			if ( this.Enabled )
			{
				InitManager();
			}
		}


		#region Initializing

		/// <summary>
		/// Called from contructor
		/// </summary>
		private void InitManager()
		{			
			LoadDictionaries();
		}

		/// <summary>
		/// Loads the currency items from the DAL and builds the dictionaries.
		/// </summary>
		private void LoadDictionaries()
		{
			List<CurrencyItem> lst = UniformDatabaseAccess<eComDAL>.Instance.CurrencyItems_Get();
			lock (this.currencyItems)
			{
				// The list is fetched outside the lock; only the reference swap happens under it.
				this.currencyItems = lst;
			}
			MakeDictionaries();
		}

		private void MakeDictionaries()
		{
			// ToDictionary throws ArgumentException if two items share a Symbol, so the loaded
			// list must hold each currency once.
			this.currencyDict = this.currencyItems.ToDictionary(key => key.Symbol);
		}

		#endregion
		#endregion
	}
	#endregion
}
