/*
 * Holds the upload reply; ReadAsAsync fills these properties from JSON fields of the same names.
 */
namespace APITester
{
    public class FileUploadResult
    {
        public string _localFilePath { get; set; }
        public string _fileName { get; set; }
        public long _fileLength { get; set; }
    }
}
