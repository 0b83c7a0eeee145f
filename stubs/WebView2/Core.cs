// Stand-in for the WebView2 core types (namespace Microsoft.Web.WebView2.Core): only the members the
// desktop program (003 MainForm) uses. There is no browser: CoreWebView2 hands what the program
// posts to the WebView2 stand-in control, which shows it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2HostResourceAccessKind
    {
        Deny,
        Allow,
        DenyCors
    }

    public class CoreWebView2EnvironmentOptions
    {
        public CoreWebView2EnvironmentOptions(string additionalBrowserArguments, string language, string targetCompatibleBrowserVersion, bool allowSingleSignOnUsingOSPrimaryAccount)
        {
        }
    }

    public class CoreWebView2Environment
    {
        /// <summary>No browser runtime is started.</summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions options)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2Settings
    {
        public bool AreDevToolsEnabled { get; set; }
    }

    public class CoreWebView2
    {
        private readonly Action<string> show;

        internal CoreWebView2(Action<string> show)
        {
            this.show = show;
        }

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        /// <summary>Host name to folder, as the page's address would be resolved.</summary>
        internal Dictionary<string, string> VirtualHostFolders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath, CoreWebView2HostResourceAccessKind accessKind)
        {
            VirtualHostFolders[hostName] = folderPath;
        }

        /// <summary>What the page would receive: shown by the stand-in control.</summary>
        public void PostWebMessageAsJson(string webMessageAsJson)
        {
            show("posted: " + webMessageAsJson);
        }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        internal CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebMessageReceivedEventArgs(string webMessageAsJson)
        {
            WebMessageAsJson = webMessageAsJson;
        }

        public string WebMessageAsJson { get; }
    }
}
