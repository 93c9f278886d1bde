/*
 * Writes timestamped progress entries to HotfixLog.txt and a customization report to
 * CustomizationLog.txt, both in the executable's folder. Log writes straight to disk, while
 * realm-scoped messages and customization results are held in static dictionaries until
 * WriteThreadedLogs or WriteCustomizationLog writes them out and empties the buffer. Both of those
 * sort by realm key, so buffered output is grouped per realm whatever order it was recorded in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace EvroFen
{
    public static class Logging
    {
        private static string LOG_PATH = Path.Combine(Application.StartupPath, "HotfixLog.txt");
        private static string CUSTOM_LOG_PATH = Path.Combine(Application.StartupPath, "CustomizationLog.txt");
        /// <summary>
        /// Maps a realm name to the files found customized in it. LogCustomization fills it and
        /// WriteCustomizationLog empties it.
        /// </summary>
        private static Dictionary<string, List<string>> CustomizationLogs = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a realm name to that realm's formatted entries, joined into one string and waiting
        /// for WriteThreadedLogs.
        /// </summary>
        private static Dictionary<string, string> ThreadedLogs = new Dictionary<string, string>();

        public static void Log(string message)
        {
            File.AppendAllText(LOG_PATH, FormatMessage(message));
        }

        /// <summary>
        /// The first message for a realm creates its entry and later ones are appended to it, so
        /// each realm keeps its messages in the order they were logged.
        /// </summary>
        public static void LogThreadedAction(string realm, string message)
        {
            if (!ThreadedLogs.ContainsKey(realm))
            {
                ThreadedLogs.Add(realm, FormatMessage(message));
            }
            else
            {
                ThreadedLogs[realm] += FormatMessage(message);
            }
        }

        public static void WriteThreadedLogs()
        {
            string stringLog = "";
            if (ThreadedLogs.Count > 0)
            {
                foreach (KeyValuePair<string, string> kvplog in ThreadedLogs.OrderBy(i => i.Key))
                {
                    stringLog += kvplog.Value;
                }
                // The whole batch is written in one append, and an empty buffer leaves the file
                // untouched.
                File.AppendAllText(LOG_PATH, stringLog);
                ThreadedLogs.Clear();
            }
        }

        private static string FormatMessage(string message)
        {
            // Each entry ends with a space and a line break, so consecutive entries land on
            // separate lines.
            return DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + ": " + message + " " + Environment.NewLine;
        }

        public static void LogCustomization(List<string> customizedFiles, string realm)
        {
            // Dictionary.Add throws ArgumentException if the same realm is logged twice before
            // WriteCustomizationLog clears the buffer.
            CustomizationLogs.Add(realm, customizedFiles);
        }

        /// <summary>
        /// Returns true only when at least one buffered realm listed a file. A realm with an empty
        /// list still gets a heading but leaves the result false.
        /// </summary>
        public static bool WriteCustomizationLog(string appVersion)
        {
            bool isCustomized = false;
            if (CustomizationLogs.Count > 0)
            {
                FileMode fMode = (File.Exists(CUSTOM_LOG_PATH)) ? FileMode.Append : FileMode.Create;
                using (var filestream = new FileStream(CUSTOM_LOG_PATH, fMode, FileAccess.Write))
                {
                    using (var streamWriter = new StreamWriter(filestream, Encoding.Default))
                    {
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("============================================");
                        streamWriter.WriteLine(string.Format("{0} - Version {1}", DateTime.Now.ToString(), appVersion));
                        streamWriter.WriteLine("============================================");

                        foreach (KeyValuePair<string, List<string>> kvplog in CustomizationLogs.OrderBy(i => i.Key))
                        {
                            streamWriter.WriteLine("");
                            // Only counts above one are pluralized: 3 gives "realm: 3 files have
                            // been customized:", while 1 or 0 gives "file has".
                            streamWriter.WriteLine(String.Format("{0}: {1} {2} been customized:",
                                kvplog.Key, kvplog.Value.Count.ToString(),
                                (kvplog.Value.Count > 1) ? "files have" : "file has"));

                            foreach (string custFile in kvplog.Value)
                            {
                                streamWriter.WriteLine(custFile);
                                isCustomized = true;
                            }
                        }
                        streamWriter.Flush();
                    }
                }
                CustomizationLogs.Clear();
            }
            return isCustomized;
        }
    }
}
