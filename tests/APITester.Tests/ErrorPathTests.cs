/*
 * Checks that failed downloads, FTP listings and uploads end quietly. GetFile returns an empty
 * string and writes no file. FtpListDir gives an empty result and FtpPut returns false when the
 * login is refused. Menu choice 7 still returns to the menu when nothing answers at the FTP
 * address.
 */
using System.IO;
using Xunit;

namespace APITester.Tests
{
    public class ErrorPathTests
    {
        [Fact]
        public void GetFileRefusesANameThatLeadsOutOfTemp()
        {
            // Resolved against the temp folder, "../" would place the file in the current
            // directory itself, so the next line checks that nothing landed there.
            Assert.Equal("", new Download("http://localhost").GetFile("../test_application.png"));
            Assert.False(File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "test_application.png")));
        }

        [Fact]
        public void GetFileSavesNothingForAFileTheStoreDoesNotHold()
        {
            string saved = Path.Combine(Directory.GetCurrentDirectory(), "temp", "no_such_file.png");
            // File.Delete does nothing when the file is absent, and it clears a copy left by an
            // earlier run so the final check reflects this call only.
            File.Delete(saved);
            Assert.Equal("", new Download("http://localhost").GetFile("no_such_file.png"));
            Assert.False(File.Exists(saved));
        }

        [Fact]
        public void Option7GoesBackToTheMenuWhenTheFtpServerDoesNotAnswer()
        {
            // Nothing is expected to listen on port 1 of localhost. The run only ends because the
            // tester returns to the menu and reads the q that Tester appends.
            string output = Tester.RunOn("localhost:1", "7", "ftp_w001", "ftp_w001_password");
            Assert.Contains("Ftp found 0 files", output);
            Assert.Contains("Elapsed Time:", output);
        }

        [Fact]
        public void FtpListDirIsEmptyForARefusedLogin()
        {
            Assert.Empty(new FtpClient().FtpListDir("ftp://localhost", "ftp_dm", "wrong_password"));
        }

        [Fact]
        public void FtpPutFailsForARefusedLogin()
        {
            string image = Path.Combine(Tester.Src, "TestProcessing.png");
            Assert.False(new FtpClient().FtpPut("ftp://localhost/TestProcessing.png", "ftp_w001", "wrong_password", image));
        }
    }
}
