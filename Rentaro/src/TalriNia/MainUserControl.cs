using System.Windows.Forms;

namespace TalriNia
{
    /// <summary>
    /// Covers the progress area of <see cref="MainForm"/> while the run is being cancelled.
    /// </summary>
    public partial class MainUserControl : UserControl
    {
        public MainUserControl()
        {
            InitializeComponent();
        }
    }
}
