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
