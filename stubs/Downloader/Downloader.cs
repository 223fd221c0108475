// Stand-in for the Downloader package (not served here): only what XUpdater's UpdaterController
// calls. HttpClient streams the URL to Path.Combine(directory, fileName), raising the events.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Downloader
{
    public class DownloadConfiguration
    {
    }

    public class DownloadStartedEventArgs : EventArgs
    {
    }

    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public DownloadProgressChangedEventArgs(double progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public double ProgressPercentage { get; }
    }

    public interface IDownload
    {
        event EventHandler<DownloadStartedEventArgs> DownloadStarted;
        event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        event EventHandler<DownloadProgressChangedEventArgs> ChunkDownloadProgressChanged;
        event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;
        Task StartAsync();
    }

    public class DownloadBuilder
    {
        private string url;
        private string directory = "";
        private string fileName;

        public static DownloadBuilder New() => new DownloadBuilder();
        public DownloadBuilder WithUrl(string url) { this.url = url; return this; }
        public DownloadBuilder WithDirectory(string directory) { this.directory = directory; return this; }
        public DownloadBuilder WithFileName(string fileName) { this.fileName = fileName; return this; }
        /// <summary>
        /// The configuration is ignored here, while the Downloader package applies its settings
        /// such as chunk count and buffer size.
        /// </summary>
        public DownloadBuilder WithConfiguration(DownloadConfiguration configuration) => this;
        public IDownload Build() => new Download(url, Path.Combine(directory, fileName));
    }

    internal class Download : IDownload
    {
        private readonly string url;
        private readonly string path;

        public Download(string url, string path)
        {
            this.url = url;
            this.path = path;
        }

        public event EventHandler<DownloadStartedEventArgs> DownloadStarted;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<DownloadProgressChangedEventArgs> ChunkDownloadProgressChanged;
        public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

        public async Task StartAsync()
        {
            Exception error = null;
            try
            {
                using HttpClient client = new HttpClient();
                using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? -1;
                DownloadStarted?.Invoke(this, new DownloadStartedEventArgs());
                using Stream source = await response.Content.ReadAsStreamAsync();
                using FileStream target = File.Create(path);
                byte[] buffer = new byte[81920];
                long received = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read);
                    received += read;
                    var progress = new DownloadProgressChangedEventArgs(total > 0 ? received * 100.0 / total : 0);
                    // Chunk progress repeats the whole file's percentage here, since this stub
                    // reads one stream instead of separate chunks.
                    ChunkDownloadProgressChanged?.Invoke(this, progress);
                    DownloadProgressChanged?.Invoke(this, progress);
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null));
            if (error != null) throw error;
        }
    }
}
