/*
 * Brings the appSettings of each realm's web.config in line with a fixed table of keys and values,
 * choosing the table by the installed IdP version. UpdateAppsettings starts one task per realm
 * path, each running UpdatePath, and blocks until all have finished before flushing the threaded
 * log. UpdatePath opens the realm's web.config through GetConfiguration, applies every table entry
 * with AddOrUpdateAppSetting, encrypts the section if it is still plain, and saves. Failures
 * inside a realm are logged under that realm's name and do not stop the other realms.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Web.Configuration;

namespace EvroFen
{
    public static class ConfigManager
    {
        /// <summary>
        /// Provider name passed to ProtectSection, which stores the appSettings section encrypted
        /// inside the web.config.
        /// </summary>
        const string configEncryptionProvider = "RsaProtectedConfigurationProvider";

        //Appsetting values we're aware of that need to be changed
        private static Dictionary<string, string> pre19_7Settings = new Dictionary<string, string>()
        {
            { "wse3Phone", "False" },
            { "Telephony", "https://us-cloud.idpvendor.example/TelephonyService/Telephony.svc" },
            { "wse3SMS", "False" },
            { "SMS", "https://us-cloud.idpvendor.example/SmsService/SMS.svc" },
            { "wse3Cert", "False" },
            { "CertificateIssuer3", "https://us-certs.idpvendor.example/CertService/Cert.svc" },
            { "wse3Trx", "False" },
            { "TransactionServiceURL", "https://us-trx.idpvendor.example/TrxService/Trx.svc" },
            { "wse3PushNotification", "False" },
            { "PushNotification", "https://us-cloud.idpvendor.example/PushService/Push.svc" },
            { "wse3IP", "False" },
            { "IPGeoLocationWSUrl", "https://us-cloud.idpvendor.example/ipservice/ipgeolocation.svc" },
            { "wse3IPEvaluation", "False" },
            { "IPEvaluationWSUrl", "https://us-cloud.idpvendor.example/ipservice/ipevaluation.svc" },
            { "NumberProfileWSUrl", "https://us-cloud.idpvendor.example/fraudprevention/api/v1/phoneprofile" },
            { "SaCloudLinkServiceBaseUrl", "https://us-cloud.idpvendor.example/" }
        };

        /// <summary>
        /// Table used when the IdP version is 19.07 or later; it has the same keys as the older
        /// table and differs mostly in pointing service URLs at one base host.
        /// </summary>
        private static Dictionary<string, string> post19_7Settings = new Dictionary<string, string>()
        {
            { "wse3Phone", "False" },
            { "Telephony", "https://us-services.idpvendor.example" },
            { "wse3SMS", "False" },
            { "SMS", "https://us-services.idpvendor.example" },
            { "wse3Cert", "False" },
            { "CertificateIssuer3", "https://us-certs.idpvendor.example/CertService/Cert.svc" },
            { "wse3Trx", "False" },
            { "TransactionServiceURL", "https://us-trx.idpvendor.example/TrxService/Trx.svc" },
            { "wse3PushNotification", "False" },
            { "PushNotification", "https://us-services.idpvendor.example" },
            { "wse3IP", "False" },
            { "IPGeoLocationWSUrl", "https://us-services.idpvendor.example" },
            { "wse3IPEvaluation", "False" },
            { "IPEvaluationWSUrl", "https://us-services.idpvendor.example" },
            { "NumberProfileWSUrl", "https://us-services.idpvendor.example" },
            { "SaCloudLinkServiceBaseUrl", "https://us-services.idpvendor.example" }
        };
        public static void UpdateAppsettings(List<string> realmPaths)
        {
            Logging.Log("Starting to update appsettings in all appliance web.configs");
            Queue<Task> taskQueue = new Queue<Task>();
            for (int i = 0; i < realmPaths.Count; i++)
            {
                // Copying the element into a loop-local variable gives each lambda its own path;
                // capturing i would let a task read a later or out-of-range index.
                string realmPath = realmPaths[i];

                Task t = new Task(() => UpdatePath(realmPath));
                taskQueue.Enqueue(t);
                t.Start();
            }

            // Wait blocks the caller until every realm task and this continuation have finished,
            // so later install steps never run while web.config files are still being written.
            Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (tasks) =>
            {
                Logging.WriteThreadedLogs();
                Logging.Log("web.config updates complete.");
            }).Wait();
        }

        private static void UpdatePath(string realmPath)
        {
            // The realm name is the last path segment, e.g. D:\NorsaNo\NorsaNo2 gives NorsaNo2,
            // and it labels every log entry from this task.
            string realm = realmPath.Substring(realmPath.LastIndexOf(@"\") + 1);
            try
            {
                if (File.Exists(realmPath + @"\web.config"))
                {
                    var config = GetConfiguration(realmPath + @"\web.config");
                    var appSettingsSection = config.GetSection("appSettings") as AppSettingsSection;
                    // GetIdpVer returns strings such as 19.07.05 or 9.11; Version parses 07 as 7,
                    // so 19.07.05 compares as 19.7.5 >= 19.7 and picks the newer table, while 9.11
                    // picks the older one. If the version file is absent GetIdpVer throws, and the
                    // catch below logs it for this realm.
                    var appSettingsDict = new Version(FileManager.GetIdpVer(false)) >= new Version("19.07") ? post19_7Settings : pre19_7Settings;
                    foreach (var setting in appSettingsDict)
                    {
                        AddOrUpdateAppSetting(realm, appSettingsSection, setting.Key, setting.Value);
                    }

                    // Already protected sections are left alone, and any path containing Template
                    // stays unencrypted while still receiving the value updates.
                    if (!appSettingsSection.SectionInformation.IsProtected && !realmPath.Contains("Template"))
                    {
                        Logging.LogThreadedAction(realm, "Encrypting " + realm + " appSettings");
                        appSettingsSection.SectionInformation.ProtectSection(configEncryptionProvider);
                    }

                    // Minimal mode writes only settings that differ from inherited values; changes
                    // made above reach disk only here, so an earlier exception leaves the file as
                    // it was.
                    config.Save(ConfigurationSaveMode.Minimal);
                }
            }
            catch (Exception e)
            {
                Logging.LogThreadedAction(realm, "Error while updating the appsettings in the webconfig of " + realm + ". Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Maps the virtual root / to the folder holding the file, marked as an application root
        /// with that file name, so WebConfigurationManager loads exactly that file as the root
        /// configuration of the named site.
        /// </summary>
        private static System.Configuration.Configuration GetConfiguration(string configPath)
        {
            var fileMap = new FileInfo(configPath);
            var vdm = new VirtualDirectoryMapping(fileMap.DirectoryName, true, fileMap.Name);
            var wcfm = new WebConfigurationFileMap();
            wcfm.VirtualDirectories.Add("/", vdm);

            return WebConfigurationManager.OpenMappedWebConfiguration(wcfm, "/", "Default Web Site");
        }

        /// <summary>
        /// Adds the key when missing and overwrites it when the stored value differs ignoring case,
        /// so False and false count as equal and cause no write. For CertificateIssuer3, a stored
        /// value containing nge-cloud is forced to the alternate URL, or kept if it already equals
        /// it, and the table's value is not applied.
        /// </summary>
        private static void AddOrUpdateAppSetting(string realm, AppSettingsSection appSettingsSection, string key, string value)
        {
            string certServicesAlternate = @"https://nge-cloud.idpvendor.example/certservicersa/cert.svc";
            var elem = appSettingsSection.Settings[key];

            // If not found, add to web.config.
            if (elem == null)
            {
                Logging.LogThreadedAction(realm, "Setting missing from " + realm + "-- Adding appsetting: " + key + ", with value: " + value);
                elem = new KeyValueConfigurationElement(key, value);
                appSettingsSection.Settings.Add(elem);
            }
            // if found in web.config, and the associated value doesn't match, update it
            else if (String.Compare(elem.Value, value, StringComparison.OrdinalIgnoreCase) != 0)
            {
                // Special case to check for alternate cert cloud value. If the value passed in
                // is the Alternate, set it and don't continue
                if (key == "CertificateIssuer3" && elem.Value.IndexOf("nge-cloud", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (String.Compare(elem.Value, certServicesAlternate, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        Logging.LogThreadedAction(realm, "Updating " + realm + " with correct alternate cert value-- appsetting: " + key + ", with value: " + certServicesAlternate);
                        elem.Value = certServicesAlternate;
                        return;
                    }
                }
                else
                {
                    // Otherwise it wasn't the Alt cert value, so just update the value.
                    Logging.LogThreadedAction(realm, "Updating " + realm + " with correct value-- appsetting: " + key + ", with value: " + value);
                    elem.Value = value;
                }
            }
        }
    }
}
