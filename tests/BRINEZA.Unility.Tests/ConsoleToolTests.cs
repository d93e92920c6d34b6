/*
 * Tests ConsoleTool's process helpers: starting a program, seeing it run by name, killing it,
 * restarting it, capturing a program's output, and opening a URL through a cmd.exe found on PATH.
 * Each process test copies /bin/sleep under a new random name and starts it from a generated shell
 * launcher in a per-run temp folder, so name lookups see only that test's process. Within polls
 * for results, because the processes start and end asynchronously.
 */
using System.Diagnostics;

namespace BRINEZA.Unility.Tests
{
    public class ConsoleToolTests
    {
        /// <summary>
        /// Static, so it is built once per test run; the GUID keeps scripts and sleep copies apart
        /// from other runs.
        /// </summary>
        private static readonly string Temp = Path.Combine(Path.GetTempPath(), "console-" + Guid.NewGuid().ToString("N"));

        private static string Executable(string name, string text)
        {
            Directory.CreateDirectory(Temp);
            string path = Path.Combine(Temp, name);
            File.WriteAllText(path, text);
            // WaitForExit makes sure the execute bit is set before the caller tries to run the
            // file.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        // A copy of /bin/sleep under a name of its own, and a launcher that runs it for a minute and waits
        // for it (Mono names a script's process after its interpreter, and its own child after the full path).
        private static (string Name, string Launcher) Sleeper()
        {
            // Eight hex digits of a fresh GUID give a process name no other process has, so the
            // name-based checks below can only match this copy.
            string name = "bz" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(Temp);
            File.Copy("/bin/sleep", Path.Combine(Temp, name));
            return (name, Executable(name + ".sh", "#!/bin/sh\n\"" + Path.Combine(Temp, name) + "\" 60 &\nwait\n"));
        }

        private static int[] Ids(string name) => Process.GetProcessesByName(name).Select(p => p.Id).ToArray();

        private static bool Within(Func<bool> condition)
        {
            // Checks every 100 ms up to 50 times (about 5 s), then returns the result of one last
            // check.
            for (int i = 0; i < 50 && !condition(); i++) { Thread.Sleep(100); }
            return condition();
        }

        [Fact]
        public void StartProcess_IsSeenRunning_ThenKillProcessEndsIt()
        {
            var (name, launcher) = Sleeper();
            // The fresh name means nothing may be running yet; this guards against a false pass in
            // the next check.
            Assert.False(ConsoleTool.ProcessIsRun(name));

            Assert.True(ConsoleTool.StartProcess(Temp, launcher, false));
            Assert.True(Within(() => ConsoleTool.ProcessIsRun(name)));

            Assert.True(ConsoleTool.KillProcess(name));
            Assert.True(Within(() => !ConsoleTool.ProcessIsRun(name)));
        }

        [Fact]
        public void RestartPlatForm_LeavesOneFreshProcess()
        {
            var (name, launcher) = Sleeper();
            ConsoleTool.StartProcess(Temp, launcher);
            // Waits until exactly one copy runs before taking its id, so the restart can be
            // recognised by a different id.
            Assert.True(Within(() => Ids(name).Length == 1));
            int old = Ids(name)[0];

            ConsoleTool.RestartPlatForm(Temp, launcher, name);

            // Exactly one process with a new id means the old copy ended and a new one started,
            // rather than two running side by side.
            Assert.True(Within(() => Ids(name).Length == 1 && Ids(name)[0] != old));
            ConsoleTool.KillProcess(name);
        }

        [Fact]
        public void Console_ReturnsTheProgramsOutput_BlankLinesIncluded()
        {
            // The empty middle line must survive, and the line breaks are expected as
            // Environment.NewLine.
            Assert.Equal("two words\n\nend\n".Replace("\n", Environment.NewLine), ConsoleTool.Console("/usr/bin/printf", "\"two words\\n\\nend\\n\""));
        }

        [Fact]
        public void ConsoleUrl_OpensTheUrlThroughCmd()
        {
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent folders from the test's base directory until one holds
            // stubs/cmd.exe.
            while (!File.Exists(Path.Combine(stubs, "stubs", "cmd.exe"))) { stubs = Path.GetDirectoryName(stubs.TrimEnd('/')); }
            string opened = Path.Combine(Temp, "opened.txt");
            string browser = Executable("browser", "#!/bin/sh\nprintf '%s' \"$1\" > \"" + opened + "\"\n");
            // Putting the stubs folder first on PATH makes the cmd.exe found there the one that
            // runs; BROWSER points at the script that writes its first argument to opened.txt.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("BROWSER", browser);

            ConsoleTool.ConsoleUrl("https://example.test/page?a=1&b=2");

            // The '&' in the query must arrive whole, not split into separate commands.
            Assert.Equal("https://example.test/page?a=1&b=2", File.ReadAllText(opened));
        }
    }
}
