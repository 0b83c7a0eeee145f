/*
 * Holds one process-wide ApplicationContextProvider that can be assigned exactly once and then
 * read anywhere through ApplicationContext.Current. The provider builds its services lazily: each
 * property creates a default implementation on first read and returns that same instance
 * afterwards. Subclasses can override the virtual properties to supply other implementations. Code
 * must assign Current or call CreateDefault before reading Current, which otherwise throws.
 */
using System;

namespace Obrovio.Common
{
	public sealed class ApplicationContext
	{
		/// <summary>
		/// Created when the type loads, and the constructor is private, so the static members are
		/// the only way in.
		/// </summary>
		private static readonly ApplicationContext applicationContext = new ApplicationContext();
		private volatile bool isApplicationContextSet;
		private ApplicationContextProvider contextProvider;

		ApplicationContext()
		{
			isApplicationContextSet = false;
			contextProvider = null;
		}

		public static ApplicationContextProvider Current
		{
			get
			{
				if (applicationContext == null || (applicationContext != null && !applicationContext.isApplicationContextSet))
					throw new ApplicationException("ApplicationContext has not been initialized");

				return applicationContext.contextProvider;
			}
			set
			{
				// Set-once rule: a second assignment throws even with the same or a null value, so
				// assigning null blocks any later provider.
				if (applicationContext != null && applicationContext.isApplicationContextSet)
					throw new ApplicationException("ApplicationContext can not be changed");

				applicationContext.contextProvider = value;
				applicationContext.isApplicationContextSet = true;
			}
		}

		public static ApplicationContextProvider CreateDefault()
		{
			// If null was assigned earlier, ContextExists is false but the setter rejects another
			// assignment, so this call throws.
			if (ContextExists)
				return Current;

			Current = new ApplicationContextProvider();
			return Current;
		}
		
		public static bool ContextExists
		{
			get
			{
				return applicationContext.isApplicationContextSet && applicationContext.contextProvider != null;
			}
		}
	}

	 public class ApplicationContextProvider : Obrovio.Common.Security.Auditing.IAuditable
	{
		private string __applicationExecutingName;
		private Obrovio.Common.Security.ACLs.IACLManager __aCLManager;
		private Obrovio.Common.Application.IApplicationUser __currentUser;
		private Obrovio.Common.Application.Configuration.IConfigurationProvider __configuration;
		private Obrovio.Common.Settings.ISettingsManager __settings;
		private Obrovio.Common.Security.Auditing.IAuditManager __auditManager;
		private Obrovio.Common.Security.RoleProvider __roleProvider;
		private Obrovio.Common.Security.MembershipProvider __membershipProvider;
		private CmsBackgroundThread __cmsBackgroundThread;

		public ApplicationContextProvider()
		{
			// Captures the main module file name, or the process name when no main module is
			// available; callers can overwrite it through the setter.
			ApplicationName = ApplicationExecutingName;
		}

		#region Properties

		public string ApplicationExecutingName
		{
			get
			{
				if ( string.IsNullOrEmpty(__applicationExecutingName) )
				{
					var currentProc = System.Diagnostics.Process.GetCurrentProcess();
					__applicationExecutingName = currentProc.MainModule?.ModuleName ?? currentProc.ProcessName;
				}
				return __applicationExecutingName;
			}
		}
		public virtual byte ApplicationID
		{
			get
			{
				// The base MembershipProvider getter always creates an instance, so the fallback
				// of 1 applies only when an override returns null.
				return MembershipProvider == null
				       ? (byte) 1
				       : (byte) MembershipProvider.ApplicationID;
			}
		}
		public virtual string ApplicationName { get; set; }
		public virtual string MachineName
		{
			get
			{
				return Environment.MachineName;
			}
		}
		
		public virtual Obrovio.Common.Security.ACLs.IACLManager ACLManager
		{
			get
			{
				if (__aCLManager == null)
					__aCLManager = new Obrovio.Common.Security.ACLs.CommonACLManager();

				return __aCLManager;
			}
		}
		public virtual Obrovio.Common.Application.IApplicationUser CurrentUser
		{
			get
			{
				if (__currentUser == null)
					__currentUser = new Obrovio.Common.Application.ApplicationUser();

				return __currentUser;
			}
		}
		public virtual Obrovio.Common.Application.Configuration.IConfigurationProvider Configuration
		{
			get
			{
				if (__configuration == null)
					__configuration = new Obrovio.Common.Application.Configuration.ConfigurationProvider();

				return __configuration;
			}
		}
		public virtual Obrovio.Common.Settings.ISettingsManager Settings
		{
			get
			{
				if (__settings == null)
					__settings = new Obrovio.Common.Settings.DefaultSettingsManager();

				return __settings;
			}
		}
		public virtual Obrovio.Common.Security.Auditing.IAuditManager AuditManager
		{
			get
			{
				if (__auditManager == null)
					__auditManager = new Obrovio.Common.Security.Auditing.CommonAuditManager();

				return __auditManager;
			}
		}
		public virtual Obrovio.Common.Security.RoleProvider RoleProvider
		{
			get
			{
				if (__roleProvider == null)
				{
					__roleProvider = new Obrovio.Common.Security.RoleProvider();
					// Role and membership providers are both initialized with an empty name and
					// DefaultMembershipConfig before they are first returned.
					__roleProvider.Initialize("", new Obrovio.Common.Security.DefaultMembershipConfig());
				}

				return __roleProvider;
			}
		}
		public virtual Obrovio.Common.Security.MembershipProvider MembershipProvider
		{
			get
			{
				if (__membershipProvider == null)
				{
					// Built with ApplicationName as it stands at first access; the cached instance
					// is not rebuilt if ApplicationName changes later.
					__membershipProvider = new Obrovio.Common.Security.MembershipProvider("", ApplicationName, 1);
					__membershipProvider.Initialize("", new Obrovio.Common.Security.DefaultMembershipConfig());
				}

				return __membershipProvider;
			}
		}

		public virtual Obrovio.Common.CmsBackgroundThread CmsBackgroundThread
		{
			get
			{
				if (__cmsBackgroundThread == null)
				{
					__cmsBackgroundThread = new CmsBackgroundThread();
					// The first read of this property starts background dispatching as a side
					// effect.
					__cmsBackgroundThread.StartDispatching();
				}

				return __cmsBackgroundThread;
			}
		}

		/// <summary>
		/// Explicit interface members identify this object to auditing by a fixed source name, an
		/// empty item id and the application name.
		/// </summary>
		string Security.Auditing.IAuditable.AuditSourceName => "ApplicationContextProvider";
		string Security.Auditing.IAuditable.ItemID_Name => string.Empty;
		string Security.Auditing.IAuditable.ItemName_Description => ApplicationName;

		#endregion
	}
}
