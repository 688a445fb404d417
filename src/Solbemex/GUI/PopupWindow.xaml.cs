/*
 * Shows the HTML fragment from a PopupModel in an embedded Chromium browser. The constructor
 * creates the browser, MetroWindow_Loaded places it in browserContainer, and once the browser
 * reports it is initialized the title gets a timestamp and the HTML is loaded.
 */
using System;
using System.Windows;
using Solbemex.GUI.GUIModels;
using CefSharp;

namespace Solbemex.GUI
{
    /// <summary>
    /// Interaction logic for PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow
    {
        public PopupModel PopupModel { get; set; }
        private CefSharp.Wpf.ChromiumWebBrowser _browser { get; set; } 

        public PopupWindow(PopupModel model)
        {
            PopupModel = model;
            InitializeComponent();
            DataContext = this;

            _browser = new CefSharp.Wpf.ChromiumWebBrowser();
            // Subscribed right after creation so the first initialization change is not missed.
            _browser.IsBrowserInitializedChanged += ChromiumWebBrowser_IsBrowserInitializedChanged;
        }

        private void ChromiumWebBrowser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event also fires when initialization drops back to false, so the page only loads
            // on the change to true.
            if ((bool)e.NewValue) {
                Title = string.Format("{0} | {1}", DateTime.Now.ToLongTimeString(), PopupModel.Title);

                _browser.LoadHtml(string.Format("<html><body>{0}</body></html>", PopupModel.Html), "http://localhost");
            }
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            browserContainer.Content = _browser;
        }
    }
}
