// Stand-in for the result viewer that Rentaro's Errors.OpenResult starts, which is not in this
// source: it lists the report pages in support/latest-result with their titles.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UXReport
{
    public static class Program
    {
        public static void Main()
        {
            // Started as support\uxreport\UXReport.exe, a path that holds backslashes under Mono too.
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            string latest = Path.GetFullPath(Path.Combine(folder, "..", "latest-result"));
            Console.WriteLine("Reports in " + latest);
            foreach (string page in Directory.GetFiles(latest, "*.html").OrderBy(p => p))
            {
                Match title = Regex.Match(File.ReadAllText(page), "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                Console.WriteLine(Path.GetFileName(page) + "\t" + (title.Success ? title.Groups[1].Value.Trim() : ""));
            }
        }
    }
}
