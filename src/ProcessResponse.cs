/*
 * Submit reply: _inputFileLength is text, and _outputFilePath is the name GetProcessedFile is
 * polled with.
 */
namespace APITester
{
    public class ProcessResponse
    {
        public string _inputFile { get; set; }
        public string _inputFileLength { get; set; }
        public string _outputFilePath { get; set; }
    }
}
