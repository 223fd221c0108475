using System;
using System.Windows.Forms;
using TalriNia;

namespace Rentaro
{
    /// <summary>
    /// Main
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Occurs when [process exit].
        /// </summary>
        public static event EventHandler ProcessExit;

        /// <summary>
        /// In silent mode no result.xml is written and log write failures show no message.
        /// </summary>
        public static bool isSilent;

        /// <summary>
        /// Gets the software version.
        /// </summary>
        /// <value>The software version.</value>
        public static string SoftwareVersion
        {
            // Shown in the title bar as "Rentaro v" followed by this value.
            get
            {
                return "4.2";
            }
        }
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Visual styles and text rendering must be set before the first window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The splash raises RaiseUpdateEvent from a timer thread when its bar is full, so the
            // close is marshalled to the splash's own thread.
            SplashScreenForm splash = new SplashScreenForm();
            splash.RaiseUpdateEvent += (sender, e) => splash.BeginInvoke(new MethodInvoker(splash.Close));
            Application.Run(splash);
            // Prepares the support folders and runs the registration and already-running checks.
            Errors errors = new Errors();
            if (errors.DispErrors().Count > 0)
            {
                MessageBox.Show(errors.StringifyErrors());
                return;
            }
            // Blocks until the main form closes.
            Application.Run(new MainForm());

            // Raised only after the message loop ends, with null sender and null event data.
            if (ProcessExit != null)
            {
                ProcessExit(null, null);
            }
        }
    }
}
