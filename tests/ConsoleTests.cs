/*
 * Checks ConsoleInstaller's flag parsing and what its Run method returns, prints and logs. The Run
 * helper swaps Console.Out for a StringWriter so a test can read the installer's console text, and
 * restores the real writer afterwards. The install test reads only the part of the log file that
 * the run appends.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// The tests share Console.Out, the static log and the static FileManager state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvroFen.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void ParseArgumentsFollowsTheFlagRules()
        {
            // Both "-h" and "?" are expected to give null rather than an options object.
            Assert.Null(ConsoleInstaller.Options.ParseArguments(new[] { "-h" }));
            Assert.Null(ConsoleInstaller.Options.ParseArguments(new[] { "?" }));

            // "-override" on its own is expected to turn on install as well as customOverride, and
            // to leave error as an empty string rather than null.
            var overrideOnly = ConsoleInstaller.Options.ParseArguments(new[] { "-override" });
            Assert.True(overrideOnly.install && overrideOnly.customOverride);
            Assert.Equal("", overrideOnly.error);

            // Pairing uninstall with install or with override counts as too many parameters, while
            // a flag the parser does not know gets a different message.
            Assert.Equal("Too many parameters presented", ConsoleInstaller.Options.ParseArguments(new[] { "-install", "-uninstall" }).error);
            Assert.Equal("Too many parameters presented", ConsoleInstaller.Options.ParseArguments(new[] { "-override", "-uninstall" }).error);
            Assert.Equal("Invalid parameters presented", ConsoleInstaller.Options.ParseArguments(new[] { "-reinstall" }).error);
        }

        [Fact]
        public void UninstallWithoutBackupFails()
        {
            // With no backup at FileManager.BACKUP_PATH, uninstall is expected to exit with code 1
            // and print the path it checked.
            Assert.Equal(1, Run(out string output, "-uninstall"));
            Assert.Contains("There is no backup files to revert to at " + FileManager.BACKUP_PATH, output);
        }

        [Fact]
        public void InstallOffAnApplianceStopsAtTheCustomizationCheck()
        {
            var logPath = Path.Combine(Application.StartupPath, "HotfixLog.txt");
            // The length of the existing log is recorded, or 0 if there is no log yet, so the
            // Substring below keeps only what this run appended.
            var logged = File.Exists(logPath) ? File.ReadAllText(logPath).Length : 0;

            Assert.Equal(1, Run(out string output, "-install"));
            Assert.Contains("This is not a NorsaNo IdP appliance. Could not find IdP version file.", output);
            var log = File.ReadAllText(logPath).Substring(logged);
            Assert.Contains("This appliance's .NET Framework Version: 4.8", log);
            // The framework version is logged before the appliance check, and the check stops the
            // install before any backup begins.
            Assert.DoesNotContain("Starting to backup", log);
        }

        private static int Run(out string output, params string[] args)
        {
            var writer = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(writer);
            try
            {
                return new ConsoleInstaller(args).Run();
            }
            finally
            {
                // Restoring the writer in finally keeps later tests on the real console even when
                // Run throws, and output is still filled in.
                Console.SetOut(stdout);
                output = writer.ToString();
            }
        }
    }
}
