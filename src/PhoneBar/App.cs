using System;
using log4net;
using log4net.Config;

namespace PhoneBar
{
    /// <summary>
    /// The program's start and the logger that every part writes to.
    /// </summary>
    public static class App
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(App));

        /// <summary>
        /// Solbemex.exe &lt;server url&gt; &lt;user&gt; &lt;password&gt;
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            BasicConfigurator.Configure();
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: Solbemex.exe <server url> <user> <password>");
                return;
            }
            var application = new System.Windows.Application();
            application.Run(new GUI.MainWindow(args[0], args[1], args[2]));
        }
    }
}
