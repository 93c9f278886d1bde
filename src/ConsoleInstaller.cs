using System;

namespace EvroFen
{
    /// <summary>
    /// Command-line front end. Flags are parsed once in the constructor, and Run performs install
    /// or uninstall.
    /// </summary>
    public class ConsoleInstaller
    {
        // Constructor called from main, and instantiated object wraps the method(s) that might be executed.
        public ConsoleInstaller(string[] args)
        {
            this.options = Options.ParseArguments(args);
        }

        public Options options;

        public class Options
        {
            // Private level constants
            private const string InstallUsage = "  -install";
            private const string UninstallUsage = "  -uninstall";
            private const string OverrideUsage = "  -override";
            private const string HelpUsage = "   ? -h \t\t\tdisplay this help content\n";
            private const string UsageExample = "NorsaNoHF200106_004.exe -uninstall\n";

            // Public level constants
            public const string Usage = "Usage requires one of the 2 arguments to be presented--\n" +
                                  "Flags:\n" +
                                  InstallUsage + UninstallUsage + OverrideUsage + HelpUsage +
                                  "\nExample:\n" +
                                  "  " + UsageExample;

            //Class members
            public bool install;
            public bool uninstall;
            public bool customOverride;
            /// <summary>
            /// Set when flags conflict or none was recognised. The Options object is still returned
            /// with whatever flags were set.
            /// </summary>
            public string error = string.Empty;

            public Options() { }

            /// <summary>
            /// Parse the command line arguments.
            /// </summary>
            public static Options ParseArguments(string[] args)
            {
                // If no args were passed in return a null object to display the Usage
                if (args.Length == 0 || string.Equals("?", args[0]) || string.Equals("-h", args[0])) return null;
                // Reached only when there is at least one argument and the first is not a help
                // flag. Help flags in later positions are not honoured.
                var options = new Options();

                // parse command line arguments
                int i;
                // Flags match exactly and case-sensitively. Unrecognised arguments are skipped,
                // and repeated flags just set the same field again.
                for (i = 0; i < args.Length; )
                {
                    if (string.Equals("-install", args[i]))
                    {
                        options.install = true;
                        i++;
                    }
                    else if (string.Equals("-uninstall", args[i]))
                    {
                        options.uninstall = true;
                        i++;
                    }
                    else if (string.Equals("-override", args[i]))
                    {
                        options.customOverride = true;
                        i++;
                    }
                    else
                    {
                        i++;
                    }
                }

                // Evalutate values we parsed for
                if ((options.install && options.uninstall) || (options.customOverride && options.uninstall))
                    options.error = "Too many parameters presented";

                // Checked before -override implies -install below. So "-override" alone is
                // accepted, while "-override -uninstall" was already rejected above.
                if (!options.install && !options.uninstall && !options.customOverride)
                    options.error = "Invalid parameters presented";

                // If user used the custom install flag, they meant to pass along the -install as well
                if (options.customOverride && !options.install)
                    options.install = true;

                return options;
            }
        }

        /// <summary>
        /// Run the hotfix installer.
        /// </summary>
        public int Run()
        {
            // Exit code is 0 on success and 1 when install or uninstall throws. In that case the
            // exception message is printed instead of the success line.
            int returnInt = 0;
            var hotfixObj = new Hotfix();

            try
            {
                // When both flags are set, install takes precedence.
                if (options.install)
                    hotfixObj.Install(options.customOverride);
                else if (options.uninstall)
                    hotfixObj.Uninstall();

                Console.Out.WriteLine("The processes have completed successfully");
            }
            catch (Exception e)
            {
                Console.Out.WriteLine(e.Message);
                returnInt = 1;
            }

            return returnInt;
        }
    }
}
