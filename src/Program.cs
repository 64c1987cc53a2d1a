/*
 * Runs an interactive console menu that exercises the file-listing, download, OCR, parser and FTP
 * endpoints of a server named at start-up. Main reads a choice on each pass and hands it to a
 * Tests object bound to the server's http base address, or to FtpClient and ProcessFile directly
 * for the FTP and threaded cases. Several choices bracket their calls with named TimeList marks
 * and print them at the end. A fresh TimeList is made on each pass, so timings never carry over
 * between choices. The FTP processing credentials are static state that option 7 and the S option
 * overwrite before the FTP steps use them.
 */
using System;
using System.IO;
using System.Xml;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading;

using Newtonsoft.Json;


namespace APITester
{
    class Program
    {
        /// <summary>
        /// This pair is used only to list and download from the FTP root in option 7, and nothing
        /// shown reassigns it.
        /// </summary>
        private static string ftpDMUserName = "ftp_dm";
        private static string ftpDMPassword = "ftp_dm_password";
        /// <summary>
        /// This pair signs the delete, the upload and the completed-folder listing in option 7.
        /// UpdateFtpLogin and the S option replace it.
        /// </summary>
        private static string ftpProcessingUserName = "ftp_w001";
        private static string ftpProcessingPassword = "ftp_w001_password";
        static void Main(string[] args)
        {
            Console.WriteLine("Welcome to the API Tester!");
            Console.Write("Please enter the name of the test server:");
            String server = Console.ReadLine();
            if (server == "")
                server = "localhost";

            MainMenu m = new MainMenu();
            Tests t = new Tests("http://" + server);

            bool done = false;
            while (!done)
            {
                string menuChoice = m.PrintMenu();
                TimeList tl = new TimeList();
                List<ListFilesResult> listFiles = null;

                // Every case except 9 ends with continue, so the blank lines at the bottom of the
                // loop body are printed only after option 9.
                switch (menuChoice)
                {
                    case "1":
                        Console.WriteLine("Testing FileList (2 formats)");
                        // The two format strings differ in case, but ListFiles lowercases before
                        // comparing, so "Json" takes the JSON branch and "xml" takes the XML
                        // branch.
                        t.ListFiles("xml");
                        t.ListFiles("Json");
                        continue;
                    case "2":
                        String file = "test_application.png";
                        Console.WriteLine("Testing GetFile (" + file + ")");
                        String fileName=t.GetFile(file);
                        Console.WriteLine("Retrieved:"+fileName);
                        continue;
                    case "3":
                        Console.WriteLine("Testing ProcessFile (testprocessing.png)");
                        String json=t.ProcessFile("OCRService/api/ProcessFile", "TestProcessing.png", "Json");
                        Console.WriteLine("Json output:");
                        Console.WriteLine(json);
                        Console.WriteLine("\n");
                        String xml=t.ProcessFile("OCRService/api/ProcessFile", "TestProcessing.png", "Xml");
                        Console.WriteLine("Xml output:");
                        Console.WriteLine(xml);
                        Console.WriteLine("\n");
                        continue;
                    case "3a":
                        Console.WriteLine("Testing ProcessFile with Pro OCR (testprocessing.png)");
                        String json2 = t.ProcessFile("OCRService/api/ProcessFile?ocrLib=pro", "TestProcessing.png", "Json");
                        Console.WriteLine("Json output:");
                        Console.WriteLine(json2);
                        Console.WriteLine("\n");
                        String xml2 = t.ProcessFile("OCRService/api/ProcessFile?ocrLib=pro", "TestProcessing.png", "Xml");
                        Console.WriteLine("Xml output:");
                        Console.WriteLine(xml2);
                        Console.WriteLine("\n");
                        continue;
                    case "4":
                        Console.WriteLine("Testing ProcessFileAsync");
                        // The return value of Tests.ProcessFileAsync is always 0, and it is
                        // ignored here.
                        t.ProcessFileAsync("OCRService/api/ProcessFileAsync", "TestProcessing.png", "Json");
                        t.ProcessFileAsync("OCRService/api/ProcessFileAsync", "TestProcessing.png", "Xml");
                        continue;
                    case "5":
                        Console.WriteLine("Testing List, Get - max of 3");
                        Console.WriteLine("ListFiles ...\n");
                        tl.AddItem("ListFiles", false);
                        String str = t.ListFiles("Json");
                        tl.AddItem("ListFilesEnd", false);
                        // ListFiles has already printed a sample and returns the raw JSON text,
                        // which is parsed again here to get the names.
                        listFiles = JsonConvert.DeserializeObject<List<ListFilesResult>>(str);

                        // The cap counts list entries, not downloads. With entries a.txt, b.png,
                        // c.jpg and d.png, the loop looks only at the first three and fetches
                        // b.png and c.jpg.
                        for (int n = 0; n < 3 && n < listFiles.Count; n++)
                        {
                            String fileName2 = listFiles[n].fileName;
                            String ext = Path.GetExtension(fileName2);
                            // The extension test is case-sensitive, so a name ending in .PNG or
                            // .JPG is skipped.
                            if (ext == ".png" || ext == ".jpeg" || ext == ".jpg")
                            {
                                tl.AddItem("GetFile", false);
                                t.GetFile(listFiles[n].fileName);
                                Console.WriteLine("Retrieved " + listFiles[n].fileName);
                                tl.AddItem("GetFileEnd", false);
                            }
                            else
                                Console.WriteLine("Skipping " + fileName2 + "\n");
                        }
                        tl.PrintAll();
                        continue;
                    case "6":
                        Console.WriteLine("Testing List, Get, Process - max of 3");
                        Console.WriteLine("ListFiles ...\n");
                        tl.AddItem("ListFiles", false);
                        listFiles = JsonConvert.DeserializeObject<List<ListFilesResult>>(t.ListFiles("Json"));
                        tl.AddItem("ListFilesEnd", false);

                        for (int n = 0; n < 3 && n < listFiles.Count; n++)
                        {
                            String fileName2 = listFiles[n].fileName;
                            String ext = Path.GetExtension(fileName2);
                            if (ext == ".png" || ext == ".jpeg" || ext == ".jpg")
                            {
                                Console.WriteLine(String.Format("File[{0}]:{1}", n, listFiles[n].fileName));
                                Console.WriteLine("GetFile ...\n");
                                tl.AddItem("GetFile", false);
                                // The string GetFile returns, not the listed name, is passed to
                                // ProcessFile as the file path, so processing reads whatever the
                                // download produced.
                                String getFile = t.GetFile(listFiles[n].fileName);
                                Console.WriteLine("Retrieved " + getFile);
                                tl.AddItem("GetFileEnd", false);

                                Console.WriteLine("Process File...\n");
                                tl.AddItem("ProcessFile", false);
                                Console.WriteLine(t.ProcessFile("OCRService/api/ProcessFile", getFile, "Json"));
                                Console.WriteLine("");
                                tl.AddItem("ProcessFileEnd", false);
                            }
                            else
                                Console.WriteLine("Skipping " + fileName2 + "\n");
                        }
                        tl.PrintAll();
                        continue;
                    case "7":
                        // This runs first so the processing pair is set before the delete and put
                        // steps. An empty entry there leaves that value empty.
                        UpdateFtpLogin();
                        FtpClient fc = new FtpClient();

                        // Downloads land in temp under the working directory, and the upload below
                        // reads them back from the same relative path.
                        if (!Directory.Exists("temp"))
                            Directory.CreateDirectory("temp");
                        tl.AddItem("FtpList", false);
                        // If the listing is empty, max becomes 0 and sent stays empty, so the put
                        // and poll loops do nothing, but the 5-second pause still happens.
                        List<String> files = fc.FtpListDir("ftp://" + server, ftpDMUserName, ftpDMPassword);
                        Console.WriteLine($"Ftp found {files.Count} files");
                        tl.AddItem("FtpListEnd", false);
                        // download up to 3
                        Console.WriteLine("Getting (max) 3 to process");
                        int max = files.Count > 3 ? 3 : files.Count;
                        // This line caps the computed value, so only files[0] is fetched, and none
                        // if the listing is empty.
                        max = Math.Min(max, 1);  // can easily change to allow other numbers, like "3";
                        List<String> sent = new List<String>();

                        for (int i = 0; i < max; i++)
                        {
                            // Trailing carriage returns, as left by CRLF listings, are stripped
                            // for the local file name and for the sent list. A name that is empty
                            // after trimming is skipped.
                            String name = files[i].Trim('\r');
                            if (name != "")
                            {
                                Console.WriteLine("Retrieving " + files[i]);
                                tl.AddItem("FtpGet", false);
                                fc.FtpGet("ftp://" + server + "/" + files[i], ftpDMUserName, ftpDMPassword, "temp/" + name);
                                tl.AddItem("FtpGetEnd", false);
                                sent.Add(name);
                            }
                        }
                        tl.AddItem("FtpGetEnd", false);
                        // The put and poll loops run num times over sent. A blank name is never
                        // added to sent, so num is the count of names actually fetched.
                        int num = sent.Count;
                        for (int n = 0; n < num; n++)
                        {
                            // The result is expected under the same base name with a .txt
                            // extension, so scan1.png is looked for as scan1.txt.
                            String nameFile = Path.GetFileNameWithoutExtension(sent[n]) + ".txt";
                            // Deleting any old result before the upload means that a match found
                            // by the later poll was written after this put.
                            Console.WriteLine("Removing old files");
                            // remove the matching result file from the completed directory if it is there
                            fc.FtpDelete("ftp://" + server + "/completed/" + nameFile, ftpProcessingUserName, ftpProcessingPassword);
                            tl.AddItem("FtpPut", false);
                            Console.WriteLine("Sending file:" + sent[n]);
                            fc.FtpPut("ftp://" + server + "/" + sent[n], ftpProcessingUserName, ftpProcessingPassword, "temp/" + sent[n]);
                            tl.AddItem("FtpPutEnd", false);
                        }
                        Thread.Sleep(5000);
                        for (int n = 0; n < num; n++)
                        {
                            string nameFile = Path.GetFileNameWithoutExtension(sent[n]) + ".txt";
                            Console.WriteLine("Looking for " + nameFile);
                            tl.AddItem("FtpCheck " + nameFile, false);
                            // Each file gets up to 30 listings of the completed folder, 10 seconds
                            // apart, which is about five minutes. The loop then moves on to the
                            // next file whether or not it was found, and a match must be an exact
                            // entry in the returned list.
                            for (int i = 0; i < 30; i++)
                            {
                                Console.Write("(" + i.ToString() + ")");
                                if (fc.FtpListDir("ftp://" + server + "/completed/", ftpProcessingUserName, ftpProcessingPassword).IndexOf(nameFile) >= 0)
                                {
                                    tl.AddItem("FtpCheck - found " + nameFile, false);
                                    Console.WriteLine("*****Found " + nameFile);
                                    break;
                                }
                                Thread.Sleep(10000);
                            }
                        }
                        tl.PrintAll();
                        continue;
                    case "8":
                        String file8 = "sampleocr-2.txt";
                        Console.WriteLine("Sending file " + file8 + " to Parser");
                        String parseResult = t.ParseForm("ParserService/api/ReadForm", "Json", file8);
                        Console.WriteLine("Results from Parser are:\n");
                        Console.WriteLine(parseResult);
                        Console.WriteLine("\n");
                        continue;
                    case "9":
                        // These three synchronous calls run one after another, each bracketed by
                        // its own start and end marks.
                        tl.AddItem("SmallFile1-Start", false);
                        t.ProcessFile("OCRService/api/ProcessFile", "testfiles/200dpi/Application_S_Page_099.png", "Json");
                        tl.AddItem("SmallFile1-End", false);
                        tl.AddItem("SmallFile2-Start", false);
                        t.ProcessFile("OCRService/api/ProcessFile", "testfiles/200dpi/Application_S_Page_100.png", "Json");
                        tl.AddItem("SmallFile2-End", false);
                        tl.AddItem("SmallFile3-Start", false);
                        t.ProcessFile("OCRService/api/ProcessFile", "testfiles/200dpi/Application_S_Page_101.png", "Json");
                        tl.AddItem("SmallFile3-End", false);
                        // Send Async process for three files
                        ProcessFile pf = new ProcessFile("http://" + server);
                        // Each string ProcessFileAsync2 returns is handed to one WatchForFile
                        // thread below.
                        String file1 = pf.ProcessFileAsync2("OCRService/api/ProcessFileAsync", "testfiles/200dpi/Application_S_Page_099.png", "json");
                        String file2 = pf.ProcessFileAsync2("OCRService/api/ProcessFileAsync", "testfiles/200dpi/Application_S_Page_100.png", "json");
                        String file3 = pf.ProcessFileAsync2("OCRService/api/ProcessFileAsync", "testfiles/200dpi/Application_S_Page_101.png", "json");

                        Console.WriteLine("*********3 files submitted***********\n");

                        // The same value goes to WatchForFile and also serves as the main thread's
                        // polling interval while it waits.
                        int timeout = 1000; //1 second
                        Thread thread1 = new Thread(() => pf.WatchForFile(file1, timeout));
                        Thread thread2 = new Thread(() => pf.WatchForFile(file2, timeout));
                        Thread thread3 = new Thread(() => pf.WatchForFile(file3, timeout));
                        thread1.Start();
                        thread2.Start();
                        thread3.Start();

                        Console.WriteLine("Threads will monitor for completion ...");
                        bool notDone = true;
                        // The main thread checks once per interval until none of the three watcher
                        // threads is alive, then pauses once more before leaving the switch.
                        while (notDone)
                        {
                            if (thread1.IsAlive || thread2.IsAlive || thread3.IsAlive)
                                Thread.Sleep(timeout);
                            else
                                notDone = false;
                        }
                        Thread.Sleep(timeout);
                        break;
                    case "S":
                    case "s":
                        Console.Write("Enter ftp username:");
                        String userName = Console.ReadLine();
                        // An empty user name leaves both values as they were. An empty password
                        // after a valid user name keeps the new user name with the old password.
                        if (userName == "")
                        {
                            Console.WriteLine("Bad entry");
                            continue;
                        }
                        ftpProcessingUserName = userName;
                        Console.Write("Enter ftp password:");
                        String password = Console.ReadLine();
                        if (password == "")
                        {
                            Console.WriteLine("Bad entry");
                            continue;
                        }
                        ftpProcessingPassword = password;
                        continue;
                    // Only a lowercase q ends the loop. An uppercase Q falls to the default case.
                    case "q":
                        done = true;
                        continue;
                    default:
                        Console.WriteLine("*** Bad input ***");
                        continue;
                }
                Console.WriteLine("\n\n");
            }
        }

        /// <summary>
        /// Unlike the S option, an empty entry here clears the stored value to an empty string
        /// instead of keeping the old one. The password prompt is shown even when the user name was
        /// empty.
        /// </summary>
        private static void UpdateFtpLogin()
        {
            Console.Write("Enter ftp username:");
            String userName = Console.ReadLine();
            if (userName == "")
            {
                Console.WriteLine("Bad entry");
                ftpProcessingUserName = "";
            }
            else
                ftpProcessingUserName = userName;
            Console.Write("Enter ftp password:");
            String password = Console.ReadLine();
            if (password == "")
            {
                Console.WriteLine("Bad entry");
                ftpProcessingPassword = "";
                return;
            }
            ftpProcessingPassword = password;
        }
    }

    /// <summary>
    /// Holds one entry of the JSON file list. Only fileName is read, by ListFiles and by options 5
    /// and 6.
    /// </summary>
    public class ListFilesResult
    {
        public ListFilesResult() { }
        public String fileName { get; set; }
    }

    /// <summary>
    /// Each method builds a new helper object bound to the stored base address, so no client state
    /// is shared between calls.
    /// </summary>
    public class Tests
    {
        private string _baseService;
        public Tests(string baseService)
        {
            _baseService = baseService;
        }
        public String ListFiles(string format)
        {
            GetFileList gfl = new GetFileList(_baseService);

            String str = gfl.GetList(format);
            // Any format other than json, in any letter case, is parsed as XML, so the response
            // must be well-formed XML there or LoadXml throws.
            if (format.ToLower()=="json")
            {
                List<ListFilesResult> results = JsonConvert.DeserializeObject<List<ListFilesResult>>(str);
                Console.WriteLine($"{results.Count} files listed (Json)");
                if (results.Count > 0)
                {
                    Console.WriteLine("Sample output (partial) shown below:");
                    // At most three names are printed, and fewer if the list is shorter.
                    for (int i = 0; i < 3 && i < results.Count; i++)
                        Console.WriteLine(results[i].fileName);
                }
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str);
                // The fileName children of each ListFilesResult element are printed, and the break
                // after index 2 limits output to the first three elements.
                XmlNodeList nodeList = doc.GetElementsByTagName("ListFilesResult");
                Console.WriteLine("Sample output from Xml(3) shown below");
                for (int n = 0; n < nodeList.Count; n++)
                {
                    foreach (XmlNode child in nodeList[n].ChildNodes)
                    {
                        if (child.Name == "fileName")
                            Console.WriteLine("Name:" + child.Name + ";Value:" + child.InnerXml);
                    }
                    if (n >= 2)
                        break;
                }
            }
            Console.WriteLine("Done");
            // The raw response is returned unchanged from both branches, so callers can parse it
            // themselves, as options 5 and 6 do.
            return str;
        }

        public String GetFile(String fileName)
        {
            Download download = new Download(_baseService);
            return download.GetFile(fileName);
        }

        public String ProcessFile(String apiPath, String filePath, String format)
        {
            ProcessFile pf = new ProcessFile(_baseService);
            return pf.ProcessFileDirect(apiPath, filePath, format);
        }
        /// <summary>
        /// The helper's own result is dropped and 0 is always returned.
        /// </summary>
        public int ProcessFileAsync(String apiPath, String filePath, String format)
        {
            ProcessFile pf = new ProcessFile(_baseService);
            pf.ProcessFileAsync(apiPath, filePath, format);
            return 0;
        }

        /// <summary>
        /// The format comes before the file path here, which is the reverse of the order
        /// ProcessFile uses.
        /// </summary>
        public String ParseForm(String apiPath, String format, String filePath)
        {
            ParserClient pc = new ParserClient(_baseService);
            return pc.ParseForm(apiPath, format, filePath);
        }
    }
}
