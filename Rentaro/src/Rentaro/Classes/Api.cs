namespace Rentaro.Classes
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Uploads a result file to the upload service at the URL of the "ApiUrl" setting.
    /// </summary>
    internal class Api
    {
        /// <summary>
        /// Size of each chunk of the request body.
        /// </summary>
        private const int ChunkSize = 4096;

        /// <summary>
        /// Raised after each chunk with the percentage sent, rounded to two places.
        /// </summary>
        public event EventHandler<decimal> RaiseProgressEvent;

        /// <summary>
        /// Posts the file's bytes under its file name; a non-success answer throws.
        /// </summary>
        /// <param name="path">The file to upload.</param>
        public void ProcessBigPost(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["ApiUrl"]);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Headers.Add("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(path) + "\"");
            request.ContentLength = data.Length;
            request.AllowWriteStreamBuffering = false;
            using (Stream body = request.GetRequestStream())
            {
                for (int sent = 0; sent < data.Length;)
                {
                    int size = Math.Min(ChunkSize, data.Length - sent);
                    body.Write(data, sent, size);
                    sent += size;
                    RaiseProgressEvent?.Invoke(this, decimal.Round((decimal)sent / data.Length * 100, 2));
                }
            }
            using (request.GetResponse())
            {
            }
        }
    }
}
