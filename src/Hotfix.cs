using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace EvroFen
{
    /// <summary>
    /// Runs the install and uninstall steps for the appliance.
    /// </summary>
    public class Hotfix
    {
        // Main installer script
        /// <summary>
        /// Installs the hotfix for the NorsaNo Appliance.
        /// </summary>
        public void Install(bool customOverride = false)
        {
            // Check the current version of .NET Framework
            Get45PlusFromRegistry();

            //Exit if the hotfix has already been run
            if (FileManager.BackupExists())
                throw new Exception("The hotfix has already been run on this appliance.");

            // Order matters: the framework check and the existing-backup check come first. The
            // customization check precedes the backup, and the backup precedes overwriting files
            // and web.configs, so Uninstall can restore them. Template is included in every step.
            var realmPathList = FileManager.ListAllRealmPaths(true);

            //Exit if customizations were found and not overridden
            CustomAppliance(customOverride, realmPathList);

            // Backup files
            FileManager.Backup(realmPathList, true);

            // Apply the hotfix files to the realms and the API service
            FileManager.ApplyResources(realmPathList);

            // Update Appsettings
            ConfigManager.UpdateAppsettings(realmPathList);
        }

        /// <summary>
        /// Reads the result from the static flag in CustomizationChecker and throws when the
        /// appliance is custom, unless customOverride is set.
        /// </summary>
        public void CustomAppliance(bool customOverride, List<string> realms)
        {
            // Check for custom files
            CustomizationChecker.CheckCustomization(FileManager.GetIdpVer(false), realms);
            if (CustomizationChecker.custom && !customOverride)
                throw new Exception("Conflicting customizations have been made on the appliance. Refer to the Customization log to see which realms are custom and contact NorsaNo support for assistance");
        }

        /// <summary>
        /// Uninstalls the hotfix from the appliance.
        /// </summary>
        public void Uninstall()
        {
            // The backup folder's existence is the only sign that the hotfix is installed.
            // RevertToBackup deletes that folder.
            if (FileManager.BackupExists())
                FileManager.RevertToBackup();
            else
                throw new Exception("There is no backup files to revert to at " + FileManager.BACKUP_PATH);
        }

        private const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
        /// <summary>
        /// Reads the .NET Framework 4.x Release value from the 32-bit registry view and logs the
        /// mapped version. It throws when the key or value is missing, or when the value is below
        /// the 4.6 threshold.
        /// </summary>
        private void Get45PlusFromRegistry()
        {

            String CheckFor45PlusVersion(int releaseKey)
            {
                // Thresholds are checked from highest to lowest, so the first match is the highest
                // listed version the key reaches.
                if (releaseKey >= 528040)
                    return "4.8";
                if (releaseKey >= 461808)
                    return "4.7.2";
                if (releaseKey >= 461308)
                    return "4.7.1";
                if (releaseKey >= 460798)
                    return "4.7";
                if (releaseKey >= 394802)
                    return "4.6.2";
                if (releaseKey >= 394254)
                    return "4.6.1";
                if (releaseKey >= 393295)
                    return "4.6";
                if (releaseKey >= 379893)
                    return "4.5.2";
                if (releaseKey >= 378675)
                    return "4.5.1";
                if (releaseKey >= 378389)
                    return "4.5";
                // This code should never execute. A non-null release key should mean
                // that 4.5 or later is installed.
                return "No 4.5 or later version detected";
            }

            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // The cast expects the Release value to be stored as a DWORD.
                    var vers = CheckFor45PlusVersion((int)ndpKey.GetValue("Release"));
                    Logging.Log("This appliance's .NET Framework Version: " + vers);

                    if ((int)ndpKey.GetValue("Release") < 393295) // version 4.6
                    {
                        var msg = @".Net Framework 4.6 and above is required";
                        Logging.Log(msg);
                        throw new Exception(msg);
                    }
                }
                else
                {
                    var msg = @".Net Framework 4.6 and above is required";
                    Logging.Log(msg);
                    throw new Exception(msg);
                }
            }
        }
    }
}
