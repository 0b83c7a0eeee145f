/*
 * Represents one language row with its id, short name, display name, LCID and culture name; two
 * instances are equal when their language ids match. Icon URLs are built on demand from the short
 * name through resource paths, and the short name is what the object becomes when used as a
 * string.
 */
using System.Globalization;

using Obrovio.CMS.Http;





namespace Obrovio.CMS
{
	[System.Serializable]
	public class Language
	{
		private int languageId;
		private string shortName;
		private string name;
		private int lcid;
		private string culture;

		private string smallIcon;
		private string mediumIcon;
		private string largeIcon;
		private volatile bool iconsSet;

		public Language(int languageId, string shortName, string name, int lcid, string culture)
		{
			this.languageId = languageId;
			this.shortName = shortName;
			this.name = name;
			this.lcid = lcid;
			this.culture = culture;

			iconsSet = false;
		}

		/// <summary>
		/// Copies the identity values only; icon URLs are not carried over and are rebuilt for the
		/// copy when first asked for.
		/// </summary>
		internal Language(Language language)
		{
			this.languageId = language.languageId;
			this.shortName = language.shortName;
			this.name = language.name;
			this.lcid = language.lcid;
			this.culture = language.culture;

			iconsSet = false;
		}

		public override int GetHashCode()
		{
			unchecked // Overflow is fine, just wrap
			{
				int hash = 17;
				// For languageId 1 the running hash is 17 * 23 + 1 = 392 before shortName is mixed
				// in; null strings count as 0.
				hash = hash * 23 + languageId.GetHashCode();
				hash = hash * 23 + (shortName != null ? shortName.GetHashCode() : 0);
				hash = hash * 23 + (name != null ? name.GetHashCode() : 0);
				hash = hash * 23 + lcid.GetHashCode();
				hash = hash * 23 + (culture != null ? culture.GetHashCode() : 0);

				return hash;
			}
		}

		public override bool Equals(object obj)
		{
			// Equality rests on languageId alone; a non-Language argument, including null, gives
			// false.
			Language other = obj as Language;

			if (other == null) return false;
			else if (obj == null) return false;
			else if (object.ReferenceEquals(this, obj)) return true;
			else if (other != null) return this.languageId == other.languageId;
			else return base.Equals(obj);
		}

		private void SetIcons(IHttpContext httpContext)
		{
			// The short name is upper-cased, so EN maps to Data.Lang.Small.EN.png.
			smallIcon = WebUtility.GetResourceUrl(string.Format("Data.Lang.Small.{0}.png", this.ShortName.ToUpper()), httpContext);

			mediumIcon = WebUtility.GetResourceUrl(string.Format("Data.Lang.Medium.{0}.png", this.ShortName.ToUpper()), httpContext);

			largeIcon = WebUtility.GetResourceUrl(string.Format("Data.Lang.Large.{0}.png", this.ShortName.ToUpper()), httpContext);
		}

		public int LanguageId
		{
			get { return languageId; }
		}
		public string ShortName
		{
			get { return shortName; }
		}
		public string Name
		{
			get { return name; }
		}
		public int LCID
		{
			get { return lcid; }
		}
		public string Culture
		{
			get { return culture; }
		}
		public CultureInfo CultureInfo
		{
			// Creates a new CultureInfo from the LCID on each read, for example 1045; the Culture
			// string is not used.
			get { return new CultureInfo(lcid); }
		}

		public string GetSmallIcon(IHttpContext httpContext)
		{
			// While iconsSet is false, each getter rebuilds all three icon URLs for the given
			// context before returning.
			if (!iconsSet) SetIcons(httpContext);
			return smallIcon;
		}
		public void SetSmallIcon(string value)
		{
			smallIcon = value;
		}
		public string GetMediumIcon(IHttpContext httpContext)
		{
			if (!iconsSet) SetIcons(httpContext);
			return mediumIcon;
		}
		public void SetMediumIcon(string value)
		{
			mediumIcon = value;
		}
		public string GetLargeIcon(IHttpContext httpContext)
		{
			if (!iconsSet) SetIcons(httpContext);
			return largeIcon;
		}
		public void SetLargeIcon(string value)
		{
			largeIcon = value;
		}

		public override string ToString()
		{
			return this.ShortName;
		}

		/// <summary>
		/// Lets a Language stand where a string is expected, as Languages does when comparing short
		/// names; a null Language throws here because ToString is called on it.
		/// </summary>
		public static implicit operator string(Language language)
		{
			return language.ToString();
		}
	}
}
