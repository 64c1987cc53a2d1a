/*
 * Fetches one named file from the DMService download endpoint under the constructor's base URI and
 * saves it beneath a temp folder in the current directory. It returns the saved path. The response
 * is read synchronously through Result, and the resolved name is checked against the temp folder
 * before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using System.Net.Http.Headers;


namespace APITester
{
    public class Download
    {
        /// <summary>
        /// Base address for every request; it must be an absolute URI, or the Uri constructor in
        /// GetFile throws.
        /// </summary>
        private string _uri = "";
        public Download(string uri)
        {
            _uri = uri;
        }



        /// <summary>
        /// Returns the local path, or an empty string if the download fails or the name would
        /// resolve outside the temp folder.
        /// </summary>
        public string GetFile(string fileName)
        {


            using HttpClient httpClient = new HttpClient() { BaseAddress = new Uri(_uri) };
            MediaTypeWithQualityHeaderValue contentType =
                new MediaTypeWithQualityHeaderValue("application/octet-stream");
            httpClient.DefaultRequestHeaders.Accept.Add(contentType);

            // An error status, such as not found, saves nothing.
            using HttpResponseMessage response = httpClient.GetAsync("DMService/api/downloadfile?filename=" + fileName).Result;
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Download failed: " + fileName + " (" + response.StatusCode + ")");
                return "";
            }
            Task<Stream> result = response.Content.ReadAsStreamAsync();
            string name = "";

            // The stream task is checked without waiting; if it has not completed, nothing is
            // written and the empty name is returned.
            if (result.Status == TaskStatus.RanToCompletion)
            {
                using Stream stream = result.Result;
                var executePath = Directory.GetCurrentDirectory();
                if(!Directory.Exists(executePath + "/temp"))
                {
                    Directory.CreateDirectory(executePath + "/temp");
                }
                
                name = executePath + "/temp/" + fileName;

                string tempDir = Path.GetFullPath(executePath + "/temp").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string fullName = Path.GetFullPath(name);
                // With current directory /app, "a.pdf" resolves to /app/temp/a.pdf and passes,
                // while "../a.pdf" resolves to /app/a.pdf and is rejected; the temp folder has
                // already been created by this point.
                if (!fullName.StartsWith(tempDir + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    Console.WriteLine("Invalid file name: " + fileName);
                    return "";
                }

                using FileStream file = new FileStream(name, FileMode.Create, FileAccess.Write);
                // The file was opened with FileMode.Create, so an existing file of the same name
                // is overwritten.
                stream.CopyTo(file);
                file.Flush();
                file.Close();
            }

            return name;
        }


    }
}
