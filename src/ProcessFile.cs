/*
 * Sends local files to an OCR service under the host base URI and collects the results.
 * ProcessFileDirect posts a file and returns the reply at once. ProcessFileAsync posts and then
 * polls OCRService/api/GetProcessedFile itself. ProcessFileAsync2 only posts and returns the
 * output path, which WatchForFile then polls for and saves under a local temp folder. Every
 * request blocks on Result, so each method returns only after its calls finish.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Threading;

namespace APITester
{
    public class ProcessFile
    {
        /// <summary>
        /// Base address for each client; it must be an absolute URI.
        /// </summary>
        private string _host = "";

        public ProcessFile(string host)
        {
            _host = host;
        }

        /// <summary>
        /// Posts with a five-minute timeout, above HttpClient's 100-second default, so a slow OCR
        /// pass can finish in one request; the reply text is returned whatever its status code.
        /// </summary>
        public string ProcessFileDirect(string apiPath, string file, string format = "JSON")
        {
            
            using HttpClient client = new HttpClient() { Timeout = TimeSpan.FromMinutes(5), BaseAddress = new Uri(_host) };
            // The format goes into the Accept header as given, so the default "JSON" gives
            // application/JSON.
            MediaTypeWithQualityHeaderValue contentType =
                new MediaTypeWithQualityHeaderValue("application/" + format);
            
            client.DefaultRequestHeaders.Accept.Add(contentType);

            using FileStream filestream = File.Open(file, FileMode.Open);

            FileInfo fileInfo = new FileInfo(file);
            var content = new MultipartFormDataContent();
            content.Add(new StreamContent(filestream), "\"file\"", string.Format("\"{0}\"", fileInfo.Name));
            Console.WriteLine("Submitting file for OCR: " + fileInfo.Name);
            string result = client.PostAsync(apiPath, content).Result.Content.ReadAsStringAsync().Result;
            filestream.Close();
            Console.WriteLine("\nOCR result with format Type = " + format + "\n\n" + result + "\n");
            return result;
        }

        /// <summary>
        /// Always returns 0 when it completes; the OCR text is only printed and saved.
        /// </summary>
        public int ProcessFileAsync(string apiPath, string file, string format)
        {
            using HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(_host);
            MediaTypeWithQualityHeaderValue contentType =
                new MediaTypeWithQualityHeaderValue("application/" + format);
            client.DefaultRequestHeaders.Accept.Add(contentType);

            using FileStream filestream = File.Open(file, FileMode.Open);
            FileInfo fileInfo = new FileInfo(file);
            var content = new MultipartFormDataContent();

            content.Add(new StreamContent(filestream), "\"file\"", string.Format("\"{0}\"", fileInfo.Name));
            string result = client.PostAsync(apiPath, content).Result.Content.ReadAsStringAsync().Result;
            filestream.Close();

            Console.WriteLine("\nResult with format Type = " + format + "\n\n" + result);

            // The comparison ignores case, and only a JSON reply is parsed and polled for; any
            // other format returns straight after printing.
            if (format.ToLower() == "json")
            {
                ProcessResponse pResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ProcessResponse>(result);
                string txt = string.Format(" InputFile:{0},\n InputSize:{1},\n OutputFile:{2}\n",
                    pResponse._inputFile,
                    pResponse._inputFileLength,
                    pResponse._outputFilePath);
                Console.WriteLine("Json info is:\n" + txt);

                Console.WriteLine("File submitted - Waiting 1 second for processing to finish ...");
                // Makes up to 20 polls, each after a 10-second sleep, so it waits about 200
                // seconds plus request time before giving up without output.
                for (int i=0; i<20; i++)
                {
                    Thread.Sleep(10000); //Sleep for 10 seconds
                    Console.WriteLine("Calling GetProcessedFile to check if output file " + pResponse._outputFilePath + " is ready");
                    GetFileResult fileResult = client.GetAsync("OCRService/api/GetProcessedFile?filename=" + 
                        pResponse._outputFilePath).Result.Content.ReadAsAsync<GetFileResult>().Result;
                        
                    if (fileResult._fileReady)
                    {
                        if(fileResult._fileData == null)
                        {
                            Console.WriteLine("Null data");
                            // Ready but empty data is treated as not ready, and polling continues.
                            continue;
                        }
                        string data = fileResult._fileData;
                        if(!Directory.Exists("temp"))
                        {
                            Directory.CreateDirectory("temp");
                        }
                        // The name is fixed under the current directory, so each run overwrites
                        // the previous output.
                        string name = "temp/outputfile.txt";
                        Console.WriteLine("File found [OCR completed]: Return data is:\n");
                        File.WriteAllText(name, data);
                        Console.WriteLine(File.ReadAllText(name));
                        break;
                    }
                    else
                    {
                        Console.WriteLine("File not ready");
                    }
                }
            }
            
            return 0;
        }

        /// <summary>
        /// Returns the server's output path from a JSON reply, or an empty string for any other
        /// format; that path is what WatchForFile expects.
        /// </summary>
        public string ProcessFileAsync2(string apiPath, string file, string format)
        {
            using HttpClient client = new HttpClient() { BaseAddress = new Uri(_host) };
            MediaTypeWithQualityHeaderValue contentType =
                new MediaTypeWithQualityHeaderValue("application/" + format);
            client.DefaultRequestHeaders.Accept.Add(contentType);

            using FileStream filestream = File.Open(file, FileMode.Open);
            FileInfo fileInfo = new FileInfo(file);
            var content = new MultipartFormDataContent();

            content.Add(new StreamContent(filestream), "\"file\"", string.Format("\"{0}\"", fileInfo.Name));

            Console.WriteLine("Submitting " + fileInfo.Name + " for OCR");
            string result = client.PostAsync(apiPath, content).Result.Content.ReadAsStringAsync().Result;
            filestream.Close();
            
            string returnPath = "";
            if (format.ToLower() == "json")
            {
                ProcessResponse pResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ProcessResponse>(result);
                returnPath = pResponse._outputFilePath;
                Console.WriteLine("File submitted " + fileInfo.Name + " ...");
            }


            return returnPath;
        }

        /// <summary>
        /// Returns the local path of the saved result, or an empty string if 20 polls pass without
        /// data or the name is rejected.
        /// </summary>
        public string WatchForFile(string fileName, int interval=5000)
        {
            string localName = "";

            using HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(_host);
            MediaTypeWithQualityHeaderValue contentType =
            new MediaTypeWithQualityHeaderValue("application/json");
            client.DefaultRequestHeaders.Accept.Add(contentType);

            
            // With the default 5000 ms interval, 20 polls wait about 100 seconds plus request
            // time.
            for (int i = 0; i < 20; i++)
            {
                Thread.Sleep(interval); //Sleep for 5 seconds
                Console.WriteLine("Calling GetProcessedFile to check if output file " + fileName + " is ready");
                GetFileResult fileResult = client.GetAsync("OCRService/api/GetProcessedFile?filename=" +
                    fileName).Result.Content.ReadAsAsync<GetFileResult>().Result;

                if (fileResult._fileReady)
                {
                    if (fileResult._fileData == null)
                    {
                        Console.WriteLine("Null data");
                        continue;
                    }
                    string data = fileResult._fileData;
                    if (!Directory.Exists("temp"))
                    {
                        Directory.CreateDirectory("temp");
                    }
                    // Keeps only the second path segment, so "out/page.txt" becomes "page.txt"; a
                    // name without a slash is used whole.
                    string[] name_components = fileName.Split("/");
                    string name = fileName;
                    if(name_components.Length > 1)
                    {
                        name = name_components[1];
                    }
                    string path = "temp/" + name;

                    string tempDir = Path.GetFullPath("temp").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    // Rejects names that leave the temp folder; for example, "out/.." gives
                    // "temp/..", which resolves to temp's parent and fails the check, ending the
                    // loop with an empty result.
                    if (!Path.GetFullPath(path).StartsWith(tempDir + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    {
                        Console.WriteLine("Invalid file name: " + fileName);
                        break;
                    }
                    
                    Console.WriteLine("File found [" + fileName + "]. OCR completed");
                    localName = path;
                    File.WriteAllText(path, data);
                    File.ReadAllText(path);
                    break;
                }
                else
                {
                    Console.WriteLine("File not ready");
                }
            }

            return localName;
        }


    }
}
