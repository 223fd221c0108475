// Stand-in for WindowsDisplayAPI (not served here): one display target per screen that Windows
// Forms reports, named by the screen's device name.
using System.Linq;
using System.Windows.Forms;

namespace WindowsDisplayAPI.DisplayConfig
{
    public class PathDisplayTarget
    {
        private PathDisplayTarget(string friendlyName)
        {
            FriendlyName = friendlyName;
        }

        public string FriendlyName { get; }

        public static PathDisplayTarget[] GetDisplayTargets()
        {
            return Screen.AllScreens.Select(screen => new PathDisplayTarget(screen.DeviceName)).ToArray();
        }
    }
}
