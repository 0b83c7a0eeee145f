/*
 * Installs, at most once per process, a context whose settings come from a `DispatchProxy` and
 * whose membership provider is built in memory.
 */
using System.Reflection;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Settings;

namespace Obrovio.Common.Tests;

/// <summary>
/// The process-wide application context for the tests: every setting exists and reads false,
/// and the membership provider is used without its database caches.
/// </summary>
static class TestContext
{
    static readonly object sync = new();

    public static void Ensure()
    {
        // The lock keeps parallel test classes from each installing a provider; the first to
        // arrive wins.
        lock (sync)
            if (!ApplicationContext.ContextExists)
                ApplicationContext.Current = new Provider();
    }

    class Provider : ApplicationContextProvider
    {
        readonly ISettingsManager settings = DispatchProxy.Create<ISettingsManager, SettingsProxy>();
        readonly MembershipProvider membership = new("", "tests", 1);
        public override ISettingsManager Settings => settings;
        public override MembershipProvider MembershipProvider => membership;
    }

    public class SettingsProxy : DispatchProxy
    {
        /// <summary>
        /// `Exists` is always true. The indexer builds a `Setting` through its non-public
        /// constructor from the requested name, Boolean type, the current time and false. Every
        /// other member returns a default for value types, or null for reference types and void.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
        {
            "Exists" => true,
            "get_Item" => Activator.CreateInstance(typeof(Setting), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { args[0], SettingType.Boolean, DateTime.Now, false }, null),
            _ => method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null
        };
    }
}
