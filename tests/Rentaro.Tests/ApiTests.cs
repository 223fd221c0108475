/*
 * Checks the upload of a session result. A local listener stands in the Api's way, keeps each
 * received file by its name, and can answer with a chosen status code; the tests compare the bytes
 * it got and the percentages the Api raises.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Rentaro.Classes;
using Xunit;

namespace Rentaro.Tests
{
    public class ApiTests
    {
        /// <summary>
        /// Fills the file with a repeating a-to-z pattern, so a dropped or reordered chunk would
        /// change the received bytes.
        /// </summary>
        private static string ResultFile(int size)
        {
            string path = Path.Combine(Path.GetTempPath(), "session-result.json");
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)('a' + i % 26)).ToArray());
            return path;
        }

        [Fact]
        public void UploadsTheFileUnderItsNameWithProgressEndingAt100()
        {
            string path = ResultFile(10000);
            List<decimal> progress = new List<decimal>();
            using (UploadListener listener = new UploadListener())
            {
                Api api = new Api();
                api.RaiseProgressEvent += (sender, percent) => progress.Add(percent);
                api.ProcessBigPost(path);

                Assert.Equal(File.ReadAllBytes(path), listener.Received["session-result.json"]);
            }
            // Progress comes in 4096-byte steps over 10000 bytes: 4096 gives 40.96, 8192 gives
            // 81.92, and the last, shorter step gives 100.
            Assert.Equal(new[] { 40.96m, 81.92m, 100m }, progress);
        }

        [Fact]
        public void RefusedUploadThrows()
        {
            using (new UploadListener(500))
            {
                Assert.Throws<WebException>(() => new Api().ProcessBigPost(ResultFile(10)));
            }
        }
    }
}
