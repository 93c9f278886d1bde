/*
 * Checks every realm for files whose SHA1 hash is not among those listed for the installed version
 * in the embedded build data XML, running one task per realm, and records the outcome in the
 * static custom flag. All tasks share one parsed XmlDocument, which FileManager locks while
 * querying, and per-realm findings are logged before WriteCustomizationLog decides the result.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Threading.Tasks;

namespace EvroFen
{
    public class CustomizationChecker
    {
        public static bool custom = false;
        public static void CheckCustomization(string applianceVersion, List<string> realmPaths)
        {
            try
            {
                // Reset on each call so an earlier result never carries over; it stays false if
                // anything throws before the continuation runs.
                custom = false;
                Logging.Log("Scanning current appliance for any customization(s)...");

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(Properties.Resources.BuildData);

                Queue<Task> taskQueue = new Queue<Task>();
                for (int i = 0; i < realmPaths.Count; i++)
                {
                    string strRealmName = realmPaths[i].Replace(FileManager.APPLIANCE_PATH, "");
                    // Picks the XML node group: a realm name such as NorsaNo0 maps to NorsaNo0,
                    // while NorsaNo2 or Template maps to NorsaNo1-x.
                    string updateSource = strRealmName.ToLower().Contains("norsano0") ? "NorsaNo0" : "NorsaNo1-x";

                    Task t = new Task(() => CheckSingleRealmCustomization(xmlDoc, applianceVersion, updateSource, strRealmName));
                    taskQueue.Enqueue(t);
                    t.Start();
                }

                Task finalTask = Task.Factory.ContinueWhenAll(taskQueue.ToArray(), tasks =>
                {
                    if (Logging.WriteCustomizationLog(applianceVersion))
                    {
                        custom = true;
                        Logging.Log("Customizations have been made. Check the Customization log for more details.");
                    }
                    else
                        Logging.Log("There are no customizations on the appliance. Continue..");
                });

                Logging.Log("Waiting for customization check tasks to finish...");
                finalTask.Wait();
                Logging.Log("Done waiting for customization check tasks to finish...");
            }
            catch (Exception xe)
            {
                Logging.Log("CheckCustomization exception: " + xe.ToString());
            }
        }

        private static void CheckSingleRealmCustomization(XmlDocument xmlDoc, string version, string source, string realm)
        {
            var fileManager = new FileManager(xmlDoc, version, source, realm);

            // Computed outside the try, so an exception here faults the task instead of being
            // logged; ContinueWhenAll still runs the continuation afterwards.
            var files = FileManager.GetRealmFilesRelatedToHotfix(realm);
            try
            {
                foreach (var file in files)
                    fileManager.CheckSHA1(file);

                if (fileManager.CustomizedFiles.Count > 0)
                    Logging.LogCustomization(fileManager.CustomizedFiles, realm);
            }
            catch (Exception e)
            {
                Logging.Log(String.Format("{0}: exception: {1}", realm, e.ToString()));
            }
        }
    }
}
