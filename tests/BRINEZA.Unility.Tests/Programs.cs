using System.Diagnostics;

namespace BRINEZA.Unility.Tests
{
    internal static class Programs
    {
        // Runs a program to its end and returns what it wrote to standard output.
        public static string Output(string file, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
