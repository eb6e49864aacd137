// Stand-in for the WebView2 runtime, which runs only on Windows (Windows builds use the real
// Microsoft.Web.WebView2 package). Setting Source raises NavigationStarting with the address and
// keeps it; nothing is fetched or drawn.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        private Uri source;

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;

        public Uri Source
        {
            get { return source; }
            set
            {
                NavigationStarting?.Invoke(this, new CoreWebView2NavigationStartingEventArgs(value.ToString()));
                source = value;
            }
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            return Task.CompletedTask;
        }
    }
}
