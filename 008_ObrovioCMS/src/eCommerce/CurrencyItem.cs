using System;
using System.ComponentModel;

namespace Obrovio.CMS.eCommerce
{
	#region CurrencyItem
	/// <summary>
	/// CurrencyItem Object.
	/// </summary>
	public class CurrencyItem : INotifyPropertyChanging, INotifyPropertyChanged
	{
		#region Variables

		#region Private
		private const string XmlSymbol = "Symbol";
		private const string XmlIsEnabled = "IsEnabled";
		private const string XmlIsPrimary = "IsPrimary";
		private const string XmlRate = "Rate";
		/// <summary>
		/// Declared alongside the others but no member of this class reads it.
		/// </summary>
		private const string XmlProductsPurchases = "ProductsPurchases";

		private bool						isModified;
		private Currency					symbol;
		private bool						isEnabled;
		private bool						isPrimary;
		private decimal						rate;
		#endregion


		#endregion

		#region Constructors
		/// <summary>
		/// Internal so only code in this assembly can build items; the item starts unmodified, so
		/// only setter calls afterwards mark it changed.
		/// </summary>
		internal CurrencyItem(string symbol, 
			bool isEnabled, bool isPrimary, 
			decimal rate)
		{
			this.symbol = new Currency( symbol );
			this.isEnabled = isEnabled;
			this.isPrimary= isPrimary;
			this.rate = rate;

			this.isModified = false;
		}
		
		#endregion

		#region Properties

		/// <summary>
		/// Read-only; UpdateSelf is the only place that replaces it after construction.
		/// </summary>
		public Currency Symbol
		{
			get { return this.symbol; }
		}

		/// <summary>
		/// Each setter raises PropertyChanging, writes the field, sets isModified, then raises
		/// PropertyChanged; handlers see the old value first and the new one after.
		/// </summary>
		public virtual bool IsEnabled
		{
			get { return this.isEnabled; }
			set
			{
				// Assigning the current value is a no-op: no events fire and isModified stays as
				// it was.
				if (this.isEnabled != value)
				{	// Raise OnPropertyChanging event before the single field data is changed.
					OnPropertyChanging(XmlIsEnabled);

					this.isEnabled = value;
					this.isModified = true;

					// Raise OnPropertyChanged event after the single field data is changed.
					OnPropertyChanged(XmlIsEnabled);
				}
			}
		}

		public virtual bool IsPrimary
		{
			get { return this.isPrimary; }
			set
			{
				if (this.isPrimary != value)
				{	// Raise OnPropertyChanging event before the single field data is changed.
					OnPropertyChanging(XmlIsPrimary);

					this.isPrimary = value;
					this.isModified = true;

					// Raise OnPropertyChanged event after the single field data is changed.
					OnPropertyChanged(XmlIsPrimary);
				}
			}
		}

		public virtual decimal Rate
		{
			get { return this.rate; }
			set
			{
				if (this.rate != value)
				{	// Raise OnPropertyChanging event before the single field data is changed.
					OnPropertyChanging(XmlRate);

					this.rate = value;
					this.isModified = true;

					// Raise OnPropertyChanged event after the single field data is changed.
					OnPropertyChanged(XmlRate);
				}
			}
		}
		#endregion

		#region Methods

		#region Internal

		/// <summary>
		/// Copies fields directly and raises no change events, then clears isModified, so the
		/// refreshed item counts as matching its source.
		/// </summary>
		internal void UpdateSelf(CurrencyItem newInstance)
		{
			this.symbol = newInstance.symbol;
			this.isEnabled = newInstance.isEnabled;
			this.isPrimary = newInstance.isPrimary;
			this.rate = newInstance.rate;			

			this.isModified = false;
		}
		

		#endregion

		#region Event handlings

		#region public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		///     Occurs before a property value changes.
		/// </summary>
		public event PropertyChangingEventHandler	PropertyChanging;

		/// <summary>
		///     Raises the PropertyChanging event.
		/// </summary>
		/// <param name="propertyName">The name of the property that is changing</param>
		protected virtual void OnPropertyChanging(string propertyName)
		{
			// Checked for null first because raising an event with no subscribers would throw
			// NullReferenceException.
			if (this.PropertyChanging != null)
				this.PropertyChanging( this, new PropertyChangingEventArgs( propertyName ) );
		}

		#endregion

		#region public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///     Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler	PropertyChanged;

		/// <summary>
		///     Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
		}
		#endregion

		#endregion

		#endregion
	}
	#endregion
}
