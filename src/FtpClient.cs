/*
 * Wraps FtpWebRequest for four FTP operations, each on one URI with a user name and password:
 * listing a directory, downloading to a local path, uploading a local file and deleting a remote
 * file. Each call builds its own request and prints progress to the console. Listing and deleting
 * catch their errors and return a fallback value, while getting and putting let some exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;


namespace APITester
{
    public class FtpClient
    {
        public FtpClient() { }
        /// <summary>
        /// Returns one entry per line of the listing, or an empty list if anything throws.
        /// </summary>
        public List<string> FtpListDir(string uri, string name, string pwd)
        {
            Console.WriteLine("Listing:" + uri);
            try
            {
                FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(uri);
                ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                ftpRequest.Credentials = new NetworkCredential(name, pwd);
                using FtpWebResponse data = (FtpWebResponse)ftpRequest.GetResponse();
                using StreamReader reader = new StreamReader(data.GetResponseStream());

                string files = reader.ReadToEnd();
                // Splitting on '\n' and then trimming '\r' handles both line endings; for example,
                // "a\r\nb\r\n" gives ["a", "b", ""], since a trailing newline leaves one empty
                // entry.
                List<string> fileList = new List<string>(files.Split('\n'));
                for (int i = 0; i < fileList.Count; i++)
                {
                    fileList[i] = fileList[i].TrimEnd('\r');
                }
                Console.WriteLine(files);
                Console.WriteLine("Directory List Complete, status " + data.StatusDescription);

                reader.Close();
                data.Close();
                return fileList;
            }
            catch (Exception e)
            {
                Console.WriteLine("FTPListDir:" + e.Message);
            }
            return new List<string>();
        }

        /// <summary>
        /// Returns true whenever it completes; request, network and file errors propagate as
        /// exceptions.
        /// </summary>
        public bool FtpGet(string uri, string name, string pwd, string destPath)
        {
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(uri);
            Console.WriteLine(">>FTPGet:" + uri);

            // Binary mode keeps the bytes unchanged, and setting KeepAlive to false closes the
            // control connection once the response ends.
            ftpRequest.UsePassive = true;
            ftpRequest.UseBinary = true;
            ftpRequest.KeepAlive = false;
            ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            ftpRequest.Credentials = new NetworkCredential(name, pwd);

            using Stream myStream = ftpRequest.GetResponse().GetResponseStream();


            using FileStream localStream = new FileStream(destPath, FileMode.Create);
            int bytesRead = 0;
            byte[] buffer = new byte[2048];

            // Copies in 2048-byte chunks until Read returns 0 at the end of the stream.
            while (true)
            {
                bytesRead = myStream.Read(buffer, 0, buffer.Length);
                if (bytesRead == 0) break;
                localStream.Write(buffer, 0, bytesRead);
            }
            localStream.Close();

            return true;
        }

        /// <summary>
        /// Returns false if opening or writing the upload stream fails; otherwise it prints the
        /// server's reply and returns true.
        /// </summary>
        public bool FtpPut(string uri, string uName, string pwd, string filePath)
        {
            bool success = true;
            Console.WriteLine(">>FTPPut:" + uri);
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(uri);
            ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;
            ftpRequest.Credentials = new NetworkCredential(uName, pwd);

            FileInfo fileInfo = new FileInfo(filePath);

            // The whole file is buffered in memory; a missing file throws here, before the try
            // blocks, and reaches the caller.
            byte[] fileBuffer = new byte[fileInfo.Length];

            using (FileStream fileStream = fileInfo.OpenRead())
            {
                fileStream.Read(fileBuffer, 0, Convert.ToInt32(fileInfo.Length));
            }

            try
            {
                // The outer catch handles failures to open the request stream and the inner one
                // handles failures while writing; both only log and clear success.
                using (Stream uploadStream = ftpRequest.GetRequestStream())
                {
                    try
                    {
                        uploadStream.Write(fileBuffer, 0, fileBuffer.Length);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("FTP Server error: Detailed message below. \r\n" +
                        "                                    Make sure you provided the correct FTP credentials");
                        Console.WriteLine("\n" + e.Message);
                        success = false;
                    }
                }
            }
            catch (Exception ef)
            {
                Console.WriteLine("Server error: Detailed message below." +
                " Make sure you provided the correct FTP credentials");
                Console.WriteLine("\n" + ef.Message);
                success = false;
            }
            // A failed request has no final reply to read, and asking for it throws again.
            if (!success)
                return success;

            using FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();

            //Access the status code from the server (optional)
            string responseText = new StreamReader(ftpResponse.GetResponseStream()).ReadToEnd();

            // An empty body falls back to the status line.
            if (responseText == "")
            {
                Console.WriteLine(ftpResponse.StatusDescription);
            }
            else
            {
                Console.WriteLine("Ftp Response: " + responseText);
            }

            return success;
        }

        /// <summary>
        /// Returns the reply body on success, or the FTP status text on a WebException; other
        /// exceptions reach the caller.
        /// </summary>
        public string FtpDelete(string uri, string uName, string pwd)
        {
            Console.WriteLine(">>FTPDelete:" + uri);
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(uri);
            ftpRequest.Method = WebRequestMethods.Ftp.DeleteFile;
            ftpRequest.Credentials = new NetworkCredential(uName, pwd);

            string responseText = "";

            try
            {
                Stream ftpStream = ftpRequest.GetResponse().GetResponseStream();
                StreamReader reader = new StreamReader(ftpStream);
                responseText = reader.ReadToEnd();
                Console.WriteLine(">>FtpDelete Response: " + responseText);
            }
            catch (WebException e)
            {
                // e.Response can be null when no FTP reply was received; the result is null then.
                responseText = ((FtpWebResponse)e.Response)?.StatusDescription;
            }
            return responseText;
        }
    }
}
