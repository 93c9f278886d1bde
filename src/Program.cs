/*
 * Entry point that runs the console installer when any argument is given and the Start window
 * otherwise. The exit code is logged before the process exits with it, including the code 1 used
 * when an exception escapes either path.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EvroFen
{
    static class Program
    {
        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);
        /// <summary>
        /// Win32 value that tells AttachConsole to use the console of the parent process.
        /// </summary>
        private const int ATTACH_PARENT_PROCESS = -1;

        [STAThread]
        static int Main(string[] args)
        {
            int result = 0;
            try
            {
                result = RunMain(args);
            }
            catch (Exception ex)
            {
                Logging.Log("Unhandled exception caught: " + ex.Message + ", stacktrace: " + ex.StackTrace);
                result = 1;
            }

            Logging.Log("Process is exiting with result code: " + result);

            // Environment.Exit ends the process with this code even if foreground threads are
            // still running.
            Environment.Exit(result);
            return result;
        }

        static int RunMain(string[] args)
        {
            int result = 0;
            if (args.Length != 0)
            {
                // A Windows Forms process has no console of its own, so attaching to the launching
                // shell's console lets the usage text and results below appear there.
                AttachConsole(ATTACH_PARENT_PROCESS);
                var consoleProgram = new ConsoleInstaller(args);
                // Null options print usage and leave the result at 0. A parse error prints the
                // error plus usage and returns 1.
                if (consoleProgram.options == null)
                {
                    System.Console.Out.WriteLine(ConsoleInstaller.Options.Usage);
                }
                else if (!string.IsNullOrWhiteSpace(consoleProgram.options.error))
                {
                    System.Console.Out.WriteLine("Error parsing command line: " +
                        consoleProgram.options.error + "\n");
                    System.Console.Out.WriteLine(ConsoleInstaller.Options.Usage);
                    result = 1;
                }
                else
                {
                    result = consoleProgram.Run();
                }
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Start());
            }

            return result;
        }
    }
}
