/*
 * Runs two test calls against fixed endpoints. FtpList asks FtpClient for a directory listing.
 * LoadFile runs Upload, which posts a local file over HTTP and reads the server's JSON reply into
 * a FileUploadResult. Upload blocks on each request with Wait, so its results are set before the
 * method returns, and every status line goes through AddMessage to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;


namespace APITester
{
    public class APIControl
    {
        public APIControl()
        {

        }

        /// <summary>
        /// Lists a fixed host; returns whether a listing came back.
        /// </summary>
        public bool FtpList()
        {
            FtpClient ftpClient = new FtpClient();
            // An empty directory still counts as a success, because FtpListDir splits "" into one
            // empty entry (Count 1); only a failed request yields the empty list (Count 0).
            return ftpClient.FtpListDir("ftp://ftp.example", "ftpuser", "<password>").Count > 0;
        }

        /// <summary>
        /// The client and base address built here are not passed to Upload; returns whether the
        /// upload succeeded.
        /// </summary>
        public bool LoadFile()
        {
            Console.WriteLine("Console says 'In loadFile'");
            HttpClient client = new HttpClient();
            Uri baseUri = new Uri("http://localhost/apitest/apitest/FileUpload");
            client.BaseAddress = baseUri;
            return Upload();

        }


        /// <summary>
        /// Posts each listed file as multipart form data and reports the server's reply; any
        /// exception is only printed. Returns whether the last upload succeeded.
        /// </summary>
        public bool Upload()
        {
            bool fileUploaded = false;
            try
            {
                using HttpClient client = new HttpClient();

                // A relative name resolves against the current directory; a missing file throws
                // from File.Open and lands in the catch below, giving false.
                string[] files = new string[] { "pdfxfertest.pdf" };
                string apipath = "http://localhost/apitest/apitest/FileUpload";


                foreach (string file in files)
                {
                    using FileStream filestream = File.Open(file, FileMode.Open);
                    FileInfo fileInfo = new FileInfo(file);

                    FileUploadResult uploadResult = null;
                    // The flag is reset for each file, so the returned value reflects only the
                    // last file in the array.
                    fileUploaded = false;
                    var content = new MultipartFormDataContent();
                    content.Add(new StreamContent(filestream), "\"file\"", string.Format("\"{0}\"", fileInfo.Name));
                    // Wait blocks until the continuation finishes, so fileUploaded and
                    // uploadResult are set before they are read below. An exception thrown inside
                    // the continuation surfaces from Wait as an AggregateException and is caught
                    // by the outer handler.
                    client.PostAsync(apipath, content).ContinueWith((task) =>
                    {
                        // A canceled request matches neither branch, so fileUploaded stays false.
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            var response = task.Result;
                            if (response.IsSuccessStatusCode)
                            {
                                // A 2xx reply counts as uploaded only if its body deserializes to
                                // a non-null FileUploadResult.
                                uploadResult = response.Content.ReadAsAsync<FileUploadResult>().Result;
                                if (uploadResult != null)
                                {
                                    fileUploaded = true;
                                }
                                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                                {
                                    Console.WriteLine("{0}: {1}", header.Key, string.Join(",", header.Value));
                                }
                            }
                        }
                        else if (task.IsFaulted)
                            AddMessage(task.Exception.GetBaseException().Message);
                        filestream.Dispose();
                    }).Wait();

                    if (fileUploaded)
                    {
                        AddMessage(uploadResult._fileName + " with length " + uploadResult._fileLength.ToString() +
                            " has been uploaded at " + uploadResult._localFilePath);
                    }
                    else
                    {
                        // This branch runs only when fileUploaded is false, so it always prints
                        // "Upload Failed: False".
                        AddMessage("Upload Failed: " + fileUploaded.ToString());
                    }
                }

                client.Dispose();
            }
            catch (Exception e)
            {
                AddMessage(e.Message);
                fileUploaded = false;
            }
            return fileUploaded;
        }

        /// <summary>
        /// Single output point for all status text.
        /// </summary>
        protected void AddMessage(string s)
        {
            Console.WriteLine(s);
        }
    }
}
