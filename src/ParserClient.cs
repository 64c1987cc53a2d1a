/*
 * Posts a local file as multipart form data to a path under the constructor's base URI, requesting
 * "application/" plus the given format, and returns the server's reply text.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;


namespace APITester
{
    public class ParserClient
    {
        private string _uri;
        public ParserClient(string uri)
        {
            _uri = uri;
        }

        public string ParseForm(string apiPath, string format, string filePath)
        {
            using HttpClient client = new HttpClient() { BaseAddress = new Uri(_uri) };
            MediaTypeWithQualityHeaderValue contentType =
                new MediaTypeWithQualityHeaderValue("application/" + format);

            client.DefaultRequestHeaders.Accept.Add(contentType);

            using FileStream filestream = File.Open(filePath, FileMode.Open);
            FileInfo fileInfo = new FileInfo(filePath);
            var content = new MultipartFormDataContent();
            // The field name and the file name are wrapped in quotes for the Content-Disposition
            // header, for example "file" and "form.pdf".
            content.Add(new StreamContent(filestream), "\"file\"", string.Format("\"{0}\"", fileInfo.Name));
            HttpResponseMessage streamResult = client.PostAsync(apiPath, content).Result;
            filestream.Close();

            // The body is returned regardless of status code, so an error reply also comes back as
            // text.
            return streamResult.Content.ReadAsStringAsync().Result;
        }
    }
}
