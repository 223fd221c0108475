// Stand-in for the upload service that Rentaro's Api posts its JSON results to, which is not in
// this source. Usage: UploadServer PORT FOLDER. Listens on loopback, stores each posted body under
// the file name of its Content-Disposition header in FOLDER, and answers with the stored size.
using System;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;

namespace UploadServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = Directory.CreateDirectory(args[1]).FullName;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Upload service on http://127.0.0.1:{0}/, storing in {1}", args[0], folder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                string header = context.Request.Headers["Content-Disposition"];
                string name = header != null ? Path.GetFileName(ContentDispositionHeaderValue.Parse(header).FileName?.Trim('"') ?? "") : "";
                if (context.Request.HttpMethod != "POST" || name.Length == 0)
                {
                    response.StatusCode = 400;
                    response.Close();
                    continue;
                }
                long size;
                using (FileStream file = File.Create(Path.Combine(folder, name)))
                {
                    context.Request.InputStream.CopyTo(file);
                    size = file.Length;
                }
                Console.WriteLine("Stored {0} ({1} bytes)", name, size);
                byte[] answer = JsonSerializer.SerializeToUtf8Bytes(new { file = name, size });
                response.ContentType = "application/json";
                response.OutputStream.Write(answer, 0, answer.Length);
                response.Close();
            }
        }
    }
}
