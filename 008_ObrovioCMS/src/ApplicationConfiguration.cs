/*
 * Holds the process-wide settings a host application supplies at startup. The host fills a
 * ConfigurationEventArgs, whose constructor sets the defaults, then calls Init, which copies those
 * values into a new ApplicationConfiguration stored as Current and then initialises the CMS
 * settings. Until Init runs, Current is null and IsReady is false. Apart from ErrorPageType, the
 * copied values have private setters and stay fixed after Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;







namespace Obrovio.CMS
{
	//variables for Application Level, which should always be read only !!!
	public sealed class ApplicationConfiguration
	{
		#region Application Configuration Settings

		private static ApplicationConfiguration current;

		public bool MembershipProvider_ALLOW_XML_UPDATE { get; private set; }
		public bool IsBackend { get; private set; }
		public List<string> ExceptionList { get; private set; }
		public List<Type> MailObjects { get; private set; }
		public int DefaultLCID { get; private set; }
		public bool UseStringReplaceRendering { get; private set;}
		public bool UseACLs { get; private set; }

		public Type ErrorPageType { get; set; }
		public bool UseDatabaseAttachmentsStorage { get; private set; }
				   

		private ApplicationConfiguration() {}

		
		/// <summary>
		/// Builds a fresh instance on each call, so calling Init again replaces Current;
		/// ExceptionList is copied with ToList, while MailObjects keeps the very list the event
		/// args hold.
		/// </summary>
		internal static void InitApplicationConfiguration(ConfigurationEventArgs eventArgs)
		{
			// init application configuration
			current = new ApplicationConfiguration()
			          	{
			          		IsBackend = eventArgs.IsBackend,
							MembershipProvider_ALLOW_XML_UPDATE = eventArgs.MembershipProvider_ALLOW_XML_UPDATE,
							ExceptionList = eventArgs.ExceptionList.ToList(),
							DefaultLCID = eventArgs.DefaultLCID,
							UseStringReplaceRendering = eventArgs.UseStringReplaceRendering,
							UseACLs = eventArgs.UseACLs,
							MailObjects = eventArgs.MailObjects,							
							ErrorPageType = eventArgs.ErrorPageType,
							UseDatabaseAttachmentsStorage = eventArgs.UseDatabaseAttachmentsStorage
			          	};
		}

		/// <summary>
		/// The start a web application calls once with its configuration: sets Current, then
		/// creates the missing CMS settings in 001's settings store.
		/// </summary>
		public static void Init(ConfigurationEventArgs eventArgs)
		{
			InitApplicationConfiguration(eventArgs);
			Settings.Configuration.Init();
		}

		public static ApplicationConfiguration Current
		{
			get { return current; }
		}


		internal static bool IsReady
		{
			get { return current != null; }
		}

		#endregion Application Configuration Settings
	}

	public class ConfigurationEventArgs : EventArgs
	{
		public bool IsBackend { get; private set; }
		public bool MembershipProvider_ALLOW_XML_UPDATE { get; set; }
		public List<string> ExceptionList { get; private set; }


		public int DefaultLCID { get; set; }
		public bool UseStringReplaceRendering { get; private set; }
		public bool UseACLs { get; set; }
		public List<Type> MailObjects { get; private set; }

		public bool UseDatabaseAttachmentsStorage { get; set; }
		public Type ErrorPageType { get; set; }

		#region constructor

		/// <summary>
		/// Both lists start empty, so ExceptionList and MailObjects are never null; a given
		/// exceptionList is copied in rather than kept.
		/// </summary>
		public ConfigurationEventArgs(bool isBackend, List<string> exceptionList = null)
		{
			IsBackend = isBackend;
			ExceptionList = new List<string>();
			MailObjects = new List<Type>();
			if (exceptionList != null)
			{
				ExceptionList.AddRange(exceptionList);
			}

			// Defaults to LCID 1045, the Polish culture also used by AdminLanguages, with ACLs on
			// and string-replace rendering off; the LCID and ACL flag can be changed afterwards,
			// but UseStringReplaceRendering has a private setter and stays false.
			DefaultLCID = 1045; 
			UseStringReplaceRendering = false;
			UseACLs = true;
		}
		#endregion constructor
	}
}
