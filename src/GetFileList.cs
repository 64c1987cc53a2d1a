/*
 * Fetches the file listing from DMService/api/ListFiles, requesting "application/" plus the given
 * format (for example, "json" gives application/json), and returns the raw body whatever the
 * status code.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace APITester
{
    public class GetFileList
    {
        private string _host = "";
        public GetFileList(string host)
        {
            _host = host;
        }

        public string GetList(string format)
        {
            HttpClient httpClient = new HttpClient() { BaseAddress = new Uri(_host) };
            MediaTypeWithQualityHeaderValue contentType =
                new MediaTypeWithQualityHeaderValue("application/" + format);
            httpClient.DefaultRequestHeaders.Accept.Add(contentType);

            return httpClient.GetAsync("DMService/api/ListFiles").Result.Content.ReadAsStringAsync().Result;
        }
    }
}
