/*
 * Keeps an in-memory map of the languages stored in the database, keyed by language id, and
 * answers lookups from it. The constructor loads once synchronously, then registers with the CMS
 * background thread, whose RunTask reloads at the CacheServicesTime interval; reads only ensure
 * that thread runs. The base default language id is resolved from the DefaultLanguage setting on
 * each reload and again when that setting changes.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

using Obrovio.CMS.DAL;
using Obrovio.CMS.Http;
using static Obrovio.CMS.Settings.Configuration;

using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Settings;





namespace Obrovio.CMS
{
	public class Languages : Singleton<Languages>, IAuditable, IDispatcherClient
	{
		public const string UserAttributeName = "Language";

		private volatile bool isLoading;
		private System.DateTime dtLastLoad;
		private Dictionary<int, Language> _languages;

		private Dictionary<int, Language> languages
		{
			get
			{
				// Does not reload: it only ensures the background thread is running, then returns
				// the map from the last load.
				Load();
				return _languages;
			}
		}
		public List<Language> LanguageItems { get { return languages.Values.ToList(); } }

		private int? baseDefaultLanguageId = null;

		public int GetLanguageIdByShortName(string shortName)
		{
			// Matches short names case-insensitively through Language's string conversion and
			// returns -1 when nothing matches.
			var result = languages.Values.FirstOrDefault(lng => string.Compare(lng, shortName, true) == 0);
			if (result != null) return result.LanguageId;
			else return -1;
		}

		public string GetLanguageShortNameById(int id)
		{
			Language language;
			if (languages.TryGetValue(id, out language))
				return language.ShortName;
			return string.Empty;
		}

		public KeyValuePair<string, string>[] GetLanguageItems()
		{
			return languages.Values.Select(lang => new KeyValuePair<string, string>(lang.ShortName, lang.LanguageId.ToString())).ToArray();
		}



		/// <summary>
		/// Throws InvalidOperationException while no language has matched the DefaultLanguage
		/// setting, since the nullable is read with Value.
		/// </summary>
		internal int BaseDefaultLanguageId { get { return baseDefaultLanguageId.Value; } }
		
		public int GetDefaultLanguageId(IHttpContext httpContext)
		{
			// ApplicationConfiguration.Init must have run, because Current is read; the backend
			// uses the configured base default, and the frontend uses the current site's default.
			if (ApplicationConfiguration.Current.IsBackend) return this.BaseDefaultLanguageId; //backend
			else return Singleton<SitesManager>.Instance.GetCurrentSite(httpContext).DefaultLanguageId; //frontend
		}

		public Language GetDefaultLanguage(IHttpContext httpContext)
		{
			var defaultLanguageId = this.GetDefaultLanguageId(httpContext);
			return this.LanguageItems.FirstOrDefault(lng => lng.LanguageId == defaultLanguageId);
		}

		#region constructor
		public Languages()
		{
			_languages = new Dictionary<int, Language>();
			isLoading = false;
			// The first load runs synchronously, so the map is filled before the constructor
			// returns unless that load fails.
			Load(null);

			AppSettings.DefaultLanguage.Setting.OnSettingChanged += OnDefaultLanguageSettingUpdated;

			ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
		}

		private void OnDefaultLanguageSettingUpdated(Setting setting)
		{
			lock (this)
			{
				this.LoadBaseDefaultLanguage(setting.String_Value);
			}
		}


		private void Load()
		{
			ApplicationContext.Current.CmsBackgroundThread.EnsureThreadIsRunning();
		}

		private void Load(object state)
		{
			if (!isLoading)
			{
				isLoading = true;

				try
				{
					// The new map is built outside the lock and swapped in whole, so readers see
					// either the old map or the new one. A duplicate LanguageId makes ToDictionary
					// throw, which is logged and leaves the previous map in place.
					Dictionary<int, Language> tmp = UniformDatabaseAccess<DAL.WebDAL>.Instance.Languages_Get()
							.AsEnumerable()
							.Select(row => new Language(
								(int)row["LNG_LanguageId"],
								(string)row["LNG_ShortName"],
								(string)row["LNG_Name"],
								(int)row["LNG_LCID"],
								(string)row["LNG_Culture"]))
							.ToDictionary(key => key.LanguageId);

					lock (this)
					{
						_languages = tmp;
						dtLastLoad = System.DateTime.Now;

						// Resolved on each reload so the id matches the fresh rows; if no short
						// name matches, the earlier id stays.
						LoadBaseDefaultLanguage(AppSettings.DefaultLanguage);
					}
				}
				catch (System.Exception ex)
				{
					ApplicationContext.Current.AuditManager.LogException(ex, this);
				}
				finally
				{
					isLoading = false;
				}
			}
		}

		private void LoadBaseDefaultLanguage(string lngName)
		{
			var lng = _languages.Values.FirstOrDefault(lang => string.Compare(lang.ShortName, lngName, true) == 0);
			if (lng != null) this.baseDefaultLanguageId = lng.LanguageId;
			else lng = null;
		}
		#endregion
		
		public Language this[int languageId]
		{
			get
			{
				return this[languageId, true];
			}
		}

		public Language this[int languageId, bool throwErrorIfNotFound]
		{
			get
			{
				Load();

				Language result;
				if (languages.TryGetValue(languageId, out result))
                {
                    return result;
                }
                else
                {
                    // A missing id is always logged to the audit log, then either throws
                    // ArgumentOutOfRangeException or returns null; the single-argument indexer
                    // takes the throwing path.
                    ApplicationContext.Current.AuditManager.LogEntry(
                        ApplicationContext.Current.AuditManager.Create(
                            this,
                            "Language Error",
                            "Language '" + languageId.ToString() + "' not found.",
                            AuditType.Error));

                    if (throwErrorIfNotFound)
                        throw new System.ArgumentOutOfRangeException("languageId");

                    return null;
                }				
			}
		}

        public Dictionary<int, Language> Items123
		{
			get
			{
				// Returns the cached dictionary instance itself; a later reload replaces the
				// reference rather than changing this instance.
				Load();
				lock (this)
					return languages;
			}
		}

        
		public static string GetResourceString(string labelName)
		{
			return Properties.Resources.ResourceManager.GetString(labelName, Thread.CurrentThread.CurrentUICulture);
		}
        

		#region IAuditable Members
		public string AuditSourceName
		{
			get
			{
				return "Languages";
			}
		}

		public string ItemID_Name
		{
			get
			{
				return string.Empty;
			}
		}

		public string ItemName_Description
		{
			get
			{
				return string.Empty;
			}
		}
		#endregion

		#region IDispatcherClient Members

		void IDispatcherClient.RunTask()
		{
			this.Load(null);
		}

		System.TimeSpan IDispatcherClient.DispatchInterval
		{
			get { return AppSettings.CacheServicesTime; }
		}
		#endregion

	}
}
