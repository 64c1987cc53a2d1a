/*
 * Drives each console-tester menu choice through Tester.Run, which starts the built program in
 * src, answers the server prompt with localhost and ends with q. Each test then checks the printed
 * text, the files left in src/temp or the stub folders under stubs. The last two tests call
 * APIControl in this process instead. One of them redirects the console and current directory
 * itself and puts both back afterwards.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace APITester.Tests
{
    /// <summary>
    /// One test a job of the console tester (menu choices) and of APIControl.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Stub store of files: option 1 must list its files and option 2 must reproduce one of
        /// them byte for byte.
        /// </summary>
        static readonly string DmStore = Path.Combine(Tester.Root, "stubs", "dm");

        [Fact]
        public void Option1ListsTheStoredFilesAsXmlAndJson()
        {
            string output = Tester.Run("1");
            Assert.Contains("Name:fileName;Value:test_application.png", output);
            // The expected count is taken from the folder, so adding or removing a stub file does
            // not break this check.
            Assert.Contains(Directory.GetFiles(DmStore).Length + " files listed (Json)", output);
        }

        [Fact]
        public void Option2FetchesTheStoredFileIntoTemp()
        {
            // Removed first so that a copy from an earlier run cannot satisfy the byte comparison.
            string saved = Tester.FreshTempFile("test_application.png");
            Tester.Run("2");
            Assert.Equal(File.ReadAllBytes(Path.Combine(DmStore, "test_application.png")), File.ReadAllBytes(saved));
        }

        [Fact]
        public void Options3And3aRecogniseTheImageAsJsonAndXml()
        {
            string[] runs = Tester.Run("3", "3a").Split("Testing ProcessFile with Pro OCR");
            // Two parts means the heading occurs exactly once, and each side is then checked as a
            // separate run.
            Assert.Equal(2, runs.Length);
            foreach (string run in runs)
            {
                // Json and Xml, each printed by ProcessFileDirect and again by the menu.
                Assert.Equal(4, Regex.Matches(run, "Invoice number 4821").Count);
                Assert.Contains("Xml output:\n<", run);
            }
        }

        [Fact]
        public void Option4SubmitsInTheBackgroundAndSavesTheResult()
        {
            // Deleted beforehand, so the text read below can only come from the background job of
            // this run.
            string saved = Tester.FreshTempFile("outputfile.txt");
            string output = Tester.Run("4");
            Assert.Contains("Invoice number 4821", File.ReadAllText(saved));
            Assert.Contains("<_outputFilePath>completed/TestProcessing.txt</_outputFilePath>", output);
        }

        [Fact]
        public void Option5FetchesTheImagesAndSkipsOtherFiles()
        {
            string output = Tester.Run("5");
            // Option 5 reports each file it meets: images are retrieved and notes.txt is skipped
            // by name.
            Assert.Contains("Retrieved invoice_scan.png", output);
            Assert.Contains("Skipping notes.txt", output);
            Assert.Contains("Retrieved test_application.png", output);
            Assert.Contains("Elapsed Time:", output);
        }

        [Fact]
        public void Option6RecognisesEachFetchedImage()
        {
            string output = Tester.Run("6");
            Assert.Contains("Total due 310 dollars", output);
            Assert.Contains("Skipping notes.txt", output);
            Assert.Contains("Candidate Oliver Brandt", output);
        }

        [Fact]
        public void Option7RoundTripsTheFirstFileOverFtp()
        {
            // The username and password answer option 7's prompts, and Run then adds q.
            string output = Tester.Run("7", "ftp_w001", "ftp_w001_password");
            Assert.Contains("*****Found invoice_scan.txt", output);
            // The processed result is looked for in the stub FTP work folder's completed
            // directory.
            string result = Path.Combine(Tester.Root, "stubs", "work", "completed", "invoice_scan.txt");
            Assert.Contains("Total due 310 dollars", File.ReadAllText(result));
        }

        [Fact]
        public void Option8PrintsTheParsedForm()
        {
            string output = Tester.Run("8");
            Assert.Contains("\"Applicant Name\": \"Margaret Holloway\"", output);
            Assert.Contains("\"Position Applied For\": \"Senior Baker\"", output);
        }

        [Fact]
        public void Option9SavesTheThreeBackgroundResults()
        {
            // The three files are cleared first, and each saved[i] lines up with the page numbers
            // 099 to 101 checked below.
            string[] saved = {
                Tester.FreshTempFile("Application_S_Page_099.txt"),
                Tester.FreshTempFile("Application_S_Page_100.txt"),
                Tester.FreshTempFile("Application_S_Page_101.txt") };
            Tester.Run("9");
            Assert.Contains("Applicant Margaret Holloway", File.ReadAllText(saved[0]));
            Assert.Contains("Employer Riverside Bakery", File.ReadAllText(saved[1]));
            Assert.Contains("Signature Witnessed", File.ReadAllText(saved[2]));
        }

        [Fact]
        public void EmptyLoginBadChoiceAndQuit()
        {
            // An empty answer at the username prompt prints "Bad entry" right after the prompt
            // text, and an unknown menu entry prints the bad-input banner.
            string output = Tester.Run("S", "", "x");
            Assert.Contains("Enter ftp username:Bad entry", output);
            Assert.Contains("*** Bad input ***", output);
        }

        [Fact]
        public void LoadFileUploadsThePdf()
        {
            // Console and directory are saved so the finally block can restore them even if
            // LoadFile throws, because later tests use both.
            TextWriter console = Console.Out;
            string cwd = Directory.GetCurrentDirectory();
            var printed = new StringWriter();
            bool loaded;
            try
            {
                Console.SetOut(printed);
                // LoadFile runs from src, where pdfxfertest.pdf is found.
                Directory.SetCurrentDirectory(Tester.Src);
                loaded = new APIControl().LoadFile();
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(cwd);
            }
            Assert.True(loaded);
            // The expected length is read from the file, so the message check follows whatever
            // size the test PDF has.
            long length = new FileInfo(Path.Combine(Tester.Src, "pdfxfertest.pdf")).Length;
            Assert.Contains("pdfxfertest.pdf with length " + length + " has been uploaded at", printed.ToString());
        }

        [Fact]
        public void FtpListListsTheFixedHost()
        {
            // FtpList is given no host, so only its true result is checked.
            Assert.True(new APIControl().FtpList());
        }
    }
}
