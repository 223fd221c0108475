/*
 * Declares an updater type with no members, next to imports for downloading, HTTP, zip and JSON
 * work.
 */
using System.Windows.Forms;
using Downloader;
using System.Net.Http;
using Ionic.Zip;
using Newtonsoft.Json.Linq;

namespace XUpdater
{
    public class Updater
    {
    }
}
