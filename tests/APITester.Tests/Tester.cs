using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// The tests share src/temp, the current directory, the console and the stand-in servers.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace APITester.Tests
{
    /// <summary>
    /// Runs the built console tester from src/ as a user does, typing at its prompts.
    /// </summary>
    static class Tester
    {
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);
        public static readonly string Src = Path.Combine(Root, "src");

        static string FindRoot(string dir) =>
            File.Exists(Path.Combine(dir, "APITester.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir));

        /// <summary>
        /// Answers the server prompt with localhost, types each line, then q; returns what it printed.
        /// </summary>
        public static string Run(params string[] lines) => RunOn("localhost", lines);

        /// <summary>
        /// The same, answering the server prompt with server.
        /// </summary>
        public static string RunOn(string server, params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "APITester.dll"))
            {
                WorkingDirectory = Src,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using Process process = Process.Start(start);
            process.StandardInput.Write(server + "\n" + string.Join("\n", lines) + "\nq\n");
            process.StandardInput.Close();
            Task<string> output = process.StandardOutput.ReadToEndAsync();
            bool quit = process.WaitForExit(60000);
            if (!quit)
                process.Kill(true);
            Assert.True(quit, "the tester did not quit:\n" + output.Result);
            return output.Result;
        }

        /// <summary>
        /// The path of a file under src/temp, removed so that only this run can make it.
        /// </summary>
        public static string FreshTempFile(string name)
        {
            string path = Path.Combine(Src, "temp", name);
            if (File.Exists(path))
                File.Delete(path);
            return path;
        }
    }
}
