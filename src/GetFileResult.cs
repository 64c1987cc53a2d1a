/*
 * Polling reply: _fileReady says whether the output exists, and _fileData carries its text.
 */
namespace APITester
{
    public class GetFileResult
    {
        public string _fileData { get; set; }
        public string _fileName { get; set; }
        public bool _fileReady { get; set; }
    }
}
