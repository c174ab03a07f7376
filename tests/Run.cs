/*
 * Finds the solution root by walking up from the test output folder. It starts a program's dll
 * from that same output folder with dotnet exec, feeds it standard input, and returns its exit
 * code with standard output and standard error joined.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>Runs a program of the solution (built beside the tests) in a process of its own.</summary>
    internal static class Run
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Surgery.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static (int Code, string Output) Program(string name, string input, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add("exec");
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, name + ".dll"));
            foreach (var arg in args) info.ArgumentList.Add(arg);
            using var process = System.Diagnostics.Process.Start(info);
            process.StandardInput.Write(input);
            // Closing input ends the stream, so a program that reads until end of input can
            // finish.
            process.StandardInput.Close();
            // Standard error is drained asynchronously while standard output is read to the end,
            // so neither pipe can fill up and block the child. Error text is appended after all
            // output, not interleaved with it.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output + error.Result);
        }
    }
}
