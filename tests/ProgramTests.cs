/*
 * Runs the built analyzer DLL through dotnet against this test assembly and checks its exit code,
 * standard error text and output file. Run launches each child process, and the two facts cover a
 * successful run and failures that exit with 255.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DLLAnalyzer.Tests
{
    public class ProgramTests
    {
        // Read by the program from this test assembly: only the first two are class names.
        const string Dotted = "System.String", Deep = "A.b2.C", Word = "String", Generic = "A.B`1",
            Underscore = "a_b.c", Spaced = "x System.Int32", Null = null;
        const int Number = 1;

        static (int, string) Run(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet", args.Prepend(Path.Combine(AppContext.BaseDirectory, "DLLAnalyzer.dll")))
                { RedirectStandardError = true };
            using var process = Process.Start(info);
            // Standard error is read to the end before WaitForExit so a child that fills the
            // redirected pipe cannot block both processes.
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, error);
        }

        [Fact]
        public void WritesEachDottedStringConstantOnce()
        {
            string self = typeof(ProgramTests).Assembly.Location, output = Path.GetTempFileName();
            // The same assembly is listed twice, yet the expected output holds each dotted
            // constant once.
            Assert.Equal((0, ""), Run(self + Path.PathSeparator + self, output));
            Assert.Equal(new[] { "[\"System.String\",\"A.b2.C\"]" }, File.ReadAllLines(output));
        }

        [Fact]
        public void FailsWithExitCode255()
        {
            Assert.Equal((255, "Expecting two arguments. Found 1, aborting.\n"), Run("a.dll"));
            var (code, error) = Run("missing.dll", Path.GetTempFileName());
            Assert.Equal(255, code);
            Assert.Contains("FileNotFoundException", error);
        }
    }
}
