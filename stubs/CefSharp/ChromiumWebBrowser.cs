// Stand-in for CefSharp's ChromiumWebBrowser, a Chromium renderer that is not served and not
// rebuilt here: it shows the HTML it is given as text.
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        public static readonly DependencyProperty IsBrowserInitializedProperty =
            DependencyProperty.Register("IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser), new PropertyMetadata(false));

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public ChromiumWebBrowser()
        {
            // Initialised once it is placed in a window.
            Loaded += (sender, e) =>
            {
                if ((bool)GetValue(IsBrowserInitializedProperty))
                {
                    return;
                }
                SetValue(IsBrowserInitializedProperty, true);
                IsBrowserInitializedChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(IsBrowserInitializedProperty, false, true));
            };
        }
    }
}

namespace CefSharp
{
    public static class WebBrowserExtensions
    {
        public static void LoadHtml(this Wpf.ChromiumWebBrowser browser, string html, string url)
        {
            browser.Content = new TextBox { Text = html, IsReadOnly = true, TextWrapping = TextWrapping.Wrap };
        }
    }
}
