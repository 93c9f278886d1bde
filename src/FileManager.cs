using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace EvroFen
{
    /// <summary>
    /// Locates realm folders and maps embedded hotfix resources to realm files. It also backs up,
    /// applies and restores those files.
    /// </summary>
    class FileManager
    {
        /// <summary>
        /// Separators accepted inside a sha1 attribute, so one attribute may hold several hashes.
        /// </summary>
        private static char[] DELIMITERS = { ' ', ',', ';', '|' };

        // Gets the assembly.
        private static Assembly assembly = Assembly.GetExecutingAssembly();
        private XmlDocument _xmlDoc = new XmlDocument();

        /// <summary>
        /// Root of all realms. Callers strip it with a case-sensitive Replace, so realm paths must
        /// start with exactly this text.
        /// </summary>
        public  const string APPLIANCE_PATH = @"D:\NorsaNo\";
        /// <summary>
        /// Matches realm-specific resource prefixes such as "Hotfixes\NorsaNo0\",
        /// "Hotfixes\NorsaNo1-x\" or "Hotfixes\All\". Removing the match leaves the path inside the
        /// realm. A second folder using other letters does not match and is handled as a non-realm
        /// file.
        /// </summary>
        private const string PATTERN = @"Hotfixes\\[NorsaNoAllx0-1-]+\\";

        private string _appVersion;
        private string _updateSource;
        private string _realmName;

        /// <summary>
        /// BACKUP_PATH is the folder where the files affected by the hotfix are backed up.
        /// </summary>
        public static string BACKUP_PATH = $@"D:\MFCApp_Bin\NorsaNo_Archive\HotFix_Backup_{Versions[0]}-{Versions[1]}";
        public static string IDPVER_PATH = Path.Combine(APPLIANCE_PATH, @"NorsaNo0\bin\MFC.WebApp.NorsaNo.dll");

        /// <summary>
        /// Local static version of the installer.  The inherited versions will be used for each realm checked and
        /// may be out of sync with a build number.
        /// </summary>
        private static string[] _hotfixVersion;
        public static string[] Versions
        {
            get
            {
                if (_hotfixVersion != null)
                    return _hotfixVersion;

                _hotfixVersion = new string[2];

                var productVersion = new Version(System.Windows.Forms.Application.ProductVersion);
                if (productVersion.Major > 9)
                {
                    // v19.07 + build number, i.e. 19.07.05
                    _hotfixVersion[0] = $"{productVersion.Major}.{productVersion.Minor.ToString("D2")}";
                    if (productVersion.Build != 0)
                        _hotfixVersion[0] += $".{productVersion.Build.ToString("D2")}";
                }
                else
                {
                    // v9.11.800.8, this is an older style version of hotfix
                    _hotfixVersion[0] = $"{productVersion.Major}.{productVersion.Minor}.{productVersion.Build}";
                }
                
                _hotfixVersion[1] = $"{productVersion.Revision}";

                return _hotfixVersion;
            }
        }

        public List<string> CustomizedFiles { get; set; }

        public FileManager()
        {
            CustomizedFiles = new List<string>();
        }

        public FileManager(XmlDocument xmlDoc, string appVersion, string updateSource, string realmName) : this()
        {
            _xmlDoc = xmlDoc;
            _appVersion = appVersion;
            _updateSource = updateSource;
            _realmName = realmName;
        }

        /// <summary>
        /// Records the file as customized when it exists and its hash is not among the known ones.
        /// Missing files are skipped.
        /// </summary>
        public void CheckSHA1(string targetFilePath)
        {
            // Path inside the realm, e.g. "D:\NorsaNo\NorsaNo0\bin\x.dll" gives "bin\x.dll".
            var fileRelativePath = targetFilePath.Replace($@"{APPLIANCE_PATH}{_realmName}\", "");

            if (File.Exists(targetFilePath))
            {
                if (!CompareFileSHA1(targetFilePath, fileRelativePath))
                    CustomizedFiles.Add(targetFilePath);
            }
        }

        /// <summary>
        /// Get the current ver of the idp on the appliance
        /// </summary>
        /// <returns>IdP Version String</returns>
        public static string GetIdpVer(bool olderReleaseVersionFormat = false)
        {
            var exReleaseDateFormat = "D2";
            // During Install this runs before any backup, so a missing file stops the install with
            // nothing changed.
            if (!File.Exists(IDPVER_PATH))
                throw new Exception("This is not a NorsaNo IdP appliance. Could not find IdP version file.");

            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(IDPVER_PATH);
            string idpVer = $"{fvi.FileMajorPart}.{fvi.FileMinorPart}";

            // From major 19 on, minor and build are two digits and a zero build is dropped. 19.7.5
            // gives "19.07.05" and 19.7.0 gives "19.07". Older versions give "9.11", or "9.11.800"
            // with olderReleaseVersionFormat.
            if (fvi.FileMajorPart >= 19)
            {
                idpVer = $"{fvi.FileMajorPart}.{fvi.FileMinorPart.ToString(exReleaseDateFormat)}";
                if (fvi.FileBuildPart > 0)
                    idpVer += $".{fvi.FileBuildPart.ToString(exReleaseDateFormat)}";
            }

            if (olderReleaseVersionFormat && fvi.FileMajorPart < 19)
                idpVer += $@".{fvi.FileBuildPart}";

            return idpVer;
        }

        public static bool IdpRealmExists(string realmNumber)
        {
            return Directory.Exists(Path.Combine(APPLIANCE_PATH, "NorsaNo" + realmNumber));
        }

        /// <summary>
        /// Recursive listing of full paths, with subfolder contents listed before the folder's own
        /// files.
        /// </summary>
        public static List<string> GetFiles(string path)
        {
            List<string> files = new List<string>();

            foreach (string d in Directory.GetDirectories(path))
            {
               files.AddRange(GetFiles(d));
            }

            foreach (string file in Directory.GetFiles(path))
            {
                files.Add(Path.GetFullPath(file));
            }

            return files;
        }

        /// <summary>
        /// This method finds all the files related to the hotfix FOR ONE SINGLE Realm path and returns a list of their paths.
        /// </summary>
        /// <returns>List of strings</returns>
        public static List<string> GetRealmFilesRelatedToHotfix(string realm)
        {
            // Built from the embedded resources rather than from the disk, so the returned paths
            // may not exist.
            var hotfixUpdateFiles = assembly.GetManifestResourceNames()
                                           .Where(n => Regex.IsMatch(n, PATTERN)).ToList();

            var realmFiles = new List<string>();
            foreach (string hotFile in hotfixUpdateFiles)
            {
                if (HotfixToRealmMatch(hotFile, realm))
                    realmFiles.Add(Path.Combine(APPLIANCE_PATH, realm, Regex.Replace(hotFile, PATTERN, "")));
            }

            return realmFiles;
        }

        public static List<string> ListSubsetRealmPaths(string[] realms)
        {
            var realmPaths = ListAllRealmPaths();
            // Keeps paths ending in "norsano" plus a trimmed entry. "3" selects "...\NorsaNo3",
            // but "1" does not select "...\NorsaNo11".
            return realmPaths.FindAll(realm => realms.Any(x => realm.ToLower().EndsWith("norsano" + x.Trim())));
        }

        public static List<string> ListAllRealmPaths(bool addTemplate=false)
        {
            if (!Directory.Exists(APPLIANCE_PATH))
            {
                Logging.Log(@"D:\NorsaNo Missing, this is not a NorsaNo Appliance");
                return new List<string>();
            }

            // Direct subfolders whose name contains "norsano" in any case. Template is added only
            // on request.
            var realmPaths = Directory.GetDirectories(APPLIANCE_PATH)
                .Where(f => f.ToLower().Replace(APPLIANCE_PATH.ToLower(), "").Contains("norsano")).ToList();

            if (addTemplate && Directory.Exists(Path.Combine(APPLIANCE_PATH, "Template")))
                realmPaths.Add(Path.Combine(APPLIANCE_PATH, "Template"));

            return realmPaths;
        }
        
        /// <summary>
        /// This method takes all the files that apply to any IdP Realm, and creates a backup in it's original path + file
        /// structure, replacing the Hotfixes\ &amp; NorsaNoAllx0-1-\ component of the embeded path with a D:\NorsaNo\&lt;realm name&gt; path
        /// This method Should be called once for a single Appliance, and backs up all realms on the machine.
        /// </summary>
        /// <param name="realmPaths">Realm paths to backup files to</param>
        /// <param name="backupWebconfigs">Indicates to backup the webconfig files as well</param>
        public static void Backup(List<string> realmPaths, bool backupWebconfigs = false)
        {
            // Non-realm files are copied into BACKUP_PATH with their folders under APPLIANCE_PATH
            // kept. File.Copy without overwrite throws if a backup file already exists.
            Logging.Log("Starting to backup the server's files that are affected by the hotfix..");

            // Backup the Non-Realm files; ApiService files
            var hotfixServicesFiles = assembly.GetManifestResourceNames()
                                           .Where(n => n.Contains(@"Hotfixes\") && 
                                                      !Regex.IsMatch(n, PATTERN)).ToList();
            foreach (var resourcePath in hotfixServicesFiles)
            {
                int indexOfSlash = resourcePath.LastIndexOf(@"\");
                string backupFilePath = Path.Combine(BACKUP_PATH, resourcePath.Substring(0, indexOfSlash).Replace(@"Hotfixes\",""));
                Directory.CreateDirectory(backupFilePath);
                File.Copy(Path.Combine(APPLIANCE_PATH, resourcePath.Replace(@"Hotfixes\", "")), 
                    Path.Combine(backupFilePath, resourcePath.Substring(indexOfSlash + 1)));
            }

            var taskQueue = new Queue<Task>();
            var hotfixUpdateFiles = assembly.GetManifestResourceNames()
                                            .Where(n => Regex.IsMatch(n, PATTERN)).ToList();

            // Listed under the All prefix so that every realm's web.config is backed up before
            // ConfigManager rewrites it.
            if (backupWebconfigs)
                hotfixUpdateFiles.Add(@"Hotfixes\All\web.config");

            for (int i = 0; i < realmPaths.Count; i++)
            {
                // Realm folder name, e.g. "D:\NorsaNo\NorsaNo3" gives "NorsaNo3".
                string strRealmName = realmPaths[i].Replace(APPLIANCE_PATH, "");
                Task t = new Task(() => BackupRealm(strRealmName, hotfixUpdateFiles));
                taskQueue.Enqueue(t);
                t.Start();
            }

            Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (tasks) =>
            {
                // WaitAll rethrows any task failure, so Backup throws and the completion line is
                // not logged.
                Task.WaitAll(tasks);
                Logging.Log("Backup of hotfix files complete.");
            }).Wait();

        }

        public static bool BackupExists()
        {
            return Directory.Exists(BACKUP_PATH);
        }

        /// <summary>
        /// Each top-level backup folder is restored in its own task, overwriting appliance files.
        /// The backup folder is deleted only when every restore task has succeeded, and its absence
        /// is what marks the hotfix as removed.
        /// </summary>
        public static void RevertToBackup()
        {
            var backupFolder = Directory.GetDirectories(BACKUP_PATH);

            Logging.Log("Starting to Uninstall the hotfix...");

            var taskQueue = new Queue<Task>();
            for (int i = 0; i < backupFolder.Length; i++)
            {
                string strFilePath = backupFolder[i];
                Task t = new Task(() => RevertFileWithBackup(strFilePath));
                taskQueue.Enqueue(t);
                t.Start();
            }

            Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (tasks) =>
            {
                Task.WaitAll(tasks);
                Logging.Log("Uninstallation complete. All backup files are restored.");

                // Delete the backup folder
                Directory.Delete(BACKUP_PATH, true); 
            }).Wait();
        }

        /// <summary>
        /// This method takes all the files that apply to any IdP Realm, and places them in the document root of
        /// the appliance in their respective D:\NorsaNo\NorsaNo[#] path, replacing the Hotfixes\ &amp; NorsaNoAllx0-1-\
        /// component of the embeded path with a D:\NorsaNo\ path. (Api files are an exception, and handled separatley.)
        /// </summary>
        /// <param name="realmPaths">Realm paths to copy files to</param>
        public static void ApplyResources(List<string> realmPaths)
        {
            // Services are stopped and IIS is reset before writing, so the target files are not
            // locked. Services start again only after every realm task has succeeded, because
            // WaitAll throws before StartServices.
            Logging.Log("Stopping SA file services");
            Services.StopServices();
            Logging.Log("Performing an IIS reset to unlock SA files");
            Services.RestartIIS();

            Logging.Log("Applying Api Service Hotfixes (if exists)");
            var hotfixServicesFiles = assembly.GetManifestResourceNames()
                                           .Where(n => n.Contains(@"Hotfixes\") && 
                                                      !Regex.IsMatch(n, PATTERN)).ToList();
            foreach (var resourcePath in hotfixServicesFiles)
                WriteResource(resourcePath, Path.Combine(APPLIANCE_PATH, resourcePath.Replace(@"Hotfixes\", "")));

            Logging.Log("Starting to apply Realm Hotfix files...");
            var taskQueue = new Queue<Task>();
            // Deferred query, which each realm task enumerates separately.
            var hotfixUpdateFiles = assembly.GetManifestResourceNames()
                                           .Where(n => Regex.IsMatch(n, PATTERN));

            for (int i = 0; i < realmPaths.Count; i++)
            {
                string strRealmName = realmPaths[i].Replace(APPLIANCE_PATH, "");
                Task t = new Task(() => ApplyResourcesToRealm(strRealmName, hotfixUpdateFiles));
                taskQueue.Enqueue(t);
                t.Start();
            }

            Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (tasks) =>
            {
                Task.WaitAll(tasks);
                Logging.Log("All Hotfix files have been applied. Restarting SA file services.");
                Services.StartServices();
            }).Wait();
        }

        /// <summary>
        /// Writes every hotfix resource under the program's startup folder, keeping the folders
        /// named in the resource.
        /// </summary>
        public static void ExtractResources()
        {
            var allResourcePaths = assembly.GetManifestResourceNames()
                                           .Where(n => n.Contains("Hotfixes"));

            foreach (var resourcePath in allResourcePaths)
            {
                Directory.CreateDirectory(Path.Combine(
                    System.Windows.Forms.Application.StartupPath, resourcePath.Substring(0, resourcePath.LastIndexOf(@"\"))));
                WriteResource(resourcePath, Path.Combine(System.Windows.Forms.Application.StartupPath, resourcePath));
            }
        }

        /// <summary>
        /// This method writes the file found at pathtoStream to the given pathToWrite.
        /// </summary>
        /// <param name="pathToStream"></param>
        /// <param name="pathToWrite"></param>
        private static void WriteResource(string pathToStream, string pathToWrite)
        {
            // FileMode.Create overwrites an existing file. The target folder must already exist.
            using (Stream resource = assembly.GetManifestResourceStream(pathToStream))
            {
                using (FileStream file = new FileStream(pathToWrite, FileMode.Create, FileAccess.Write))
                {
                    resource.CopyTo(file);
                }
            }
        }

        private static void ApplyResourcesToRealm(string realm, IEnumerable<string> streamNames)
        {
            foreach (var resource in streamNames)
            {
                if (HotfixToRealmMatch(resource, realm))
                    WriteResource(resource, Path.Combine(APPLIANCE_PATH, realm, Regex.Replace(resource, PATTERN, "")));
            }
        }
        private static void BackupRealm(string realmName, IEnumerable<string> streamNames)
        {
            foreach (var resource in streamNames)
            {
                if (HotfixToRealmMatch(resource, realmName))
                {
                    var filePath = Path.Combine(APPLIANCE_PATH, realmName, Regex.Replace(resource, PATTERN, ""));
                    if (File.Exists(filePath))
                    {
                        int indexOfSlash = resource.LastIndexOf(@"\");
                        // Keeps the realm name and the in-realm path. For example,
                        // "Hotfixes\All\bin\x.dll" for NorsaNo3 is saved as
                        // BACKUP_PATH\NorsaNo3\bin\x.dll.
                        var backupPath = Path.Combine(BACKUP_PATH, realmName, 
                            Regex.Replace(resource.Substring(0, indexOfSlash + 1), PATTERN, ""));

                        //Make folder in backup path for realm under IdP version
                        Directory.CreateDirectory(backupPath);

                        // Copy the file to the backup path
                        File.Copy(filePath, Path.Combine(backupPath, resource.Substring(indexOfSlash + 1)));
                    }
                }
            }
        }
        private static void RevertFileWithBackup(string backupFolderPath)
        {
            var filePaths = GetFiles(backupFolderPath);
            foreach (var path in filePaths)
            {
                // Stripping BACKUP_PATH gives the appliance-relative path.
                // BACKUP_PATH\NorsaNo3\bin\x.dll goes back to D:\NorsaNo\NorsaNo3\bin\x.dll.
                File.Copy(path, Path.Combine(APPLIANCE_PATH, path.Replace(BACKUP_PATH + @"\", "")), true);
            }
        }

        /// <summary>
        /// Determines if the hotfix path applies to the target realm.
        /// If it contains the NorsaNo0 path it applies to NorsaNo0,
        /// If it contains Allx0-1 applies to NorsaNo 1-x,
        /// If it contains All it applies to both
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="realmName"></param>
        /// <returns></returns>
        private static bool HotfixToRealmMatch(string resourceName, string realmName)
        {
            // Find NorsaNo0 resources
            bool match = false;
            // The checks run in order: NorsaNo0, then NorsaNo1-x, then All. Realm names compare
            // case-insensitively, and a resource under none of these prefixes applies to no realm.
            if (resourceName.Contains(@"Hotfixes\NorsaNo0"))
            {
                if (realmName.ToLower() == "norsano0")
                    match = true;
            }//... or a versions 1-x resource
            else if (resourceName.Contains(@"Hotfixes\NorsaNo1-x"))
            {
                // Applies to every realm except norsano0, Template included.
                if (realmName.ToLower() != "norsano0")
                    match = true;
            }// ... otherwise this update applies to all realms
            else if (resourceName.Contains(@"Hotfixes\All"))
            {
                match = true;
            }
            return match;
        }

        /// <summary>
        /// Compares the SHA1 hash value of a file to the value in the xml.
        /// If there is a match, returns true, otherwise returns false.
        /// </summary>
        /// <param name="targetFilePath">The path to the file to be checked.</param>
        /// <param name="fileRelativePath">The path of file after AppRoot Virtual Directory. (ex: /bin/MFC.WebApp.NorsaNo.dll)</param>
        /// <returns></returns>
        private bool CompareFileSHA1(string targetFilePath, string fileRelativePath)
        {
            // If we do not find the file path in the xml, we will not find the result as well.

            bool retValue = true;

            // All realm tasks share one XmlDocument, so the lookup and the hashing are serialized.
            lock (_xmlDoc)
            {
                var SHA1Results = GetSHA1HashesFromXML(_xmlDoc, _appVersion, fileRelativePath, _updateSource);
                // A file with no entry in the build data counts as unchanged.
                if (SHA1Results != null)
                {
                    var targetFileSHA1 = GetSHA1HashFromFile(targetFilePath);
                    retValue = SHA1Results.Contains(targetFileSHA1);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Gets the SHA1 hash for a given file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetSHA1HashFromFile(string filePath)
        {
            var hash = "";
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var sha1 = new SHA1CryptoServiceProvider())
                {
                    sha1.ComputeHash(fs);
                    // Lower-case hex with dashes removed, compared as text against the build-data
                    // values.
                    hash = BitConverter.ToString(sha1.Hash).Replace("-", "").ToLower();
                }
            }

            return hash;
        }

        /// <summary>
        /// Looks up the XML file and returns all the SHA1 Hashes for the asked specification.
        /// If a result is not found, returns null.
        /// </summary>
        /// <param name="xmlDoc">XML Document loaded with the XML Information that is already available in appliance.</param>
        /// <param name="appVersion">IdP version number to be used in XPATH.</param>
        /// <param name="file">File name in lower case to be used in XPATH.</param>
        /// <param name="source">Directory name (NorsaNo0, NorsaNo1-x) to be used in XPATH.</param>
        /// <returns></returns>
        private string[] GetSHA1HashesFromXML(XmlDocument xmlDoc, string appVersion, string file, string source)
        {
            var retValue = "";

            // The file name compares case-insensitively by translating ASCII letters, while
            // appVersion and source must match exactly. Null means no entry was found. Entries
            // with empty sha1 values give an empty array, and the file then counts as customized.
            if (xmlDoc.SelectSingleNode($@"/data/version[@build='{appVersion}']/{source}/file[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='{file.ToLower()}']") != null)
            {
                foreach (XmlNode node in xmlDoc.SelectNodes($@"/data/version[@build='{appVersion}']/{source}/file[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='{file.ToLower()}']"))
                {
                    retValue += ("," + node.Attributes["sha1"].Value);
                }
            }
            else
                return null;

            // For example, entries "a1;b2" and "c3" are joined as ",a1;b2,c3" and split into three
            // hashes.
            return retValue.Split(DELIMITERS, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
