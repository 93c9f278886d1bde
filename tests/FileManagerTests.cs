/*
 * Tests FileManager's extraction of its embedded payload, its list of files for each realm and its
 * SHA-1 check against build data. The extraction test compares each embedded resource under
 * "Hotfixes\" with the file written below the startup folder, then deletes that folder. The
 * CheckSHA1 helper builds a small XML document with one file entry, creates a FileManager for
 * build 19.12 and returns the CustomizedFiles list after checking a single file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace EvroFen.Tests
{
    public class FileManagerTests
    {
        [Fact]
        public void ExtractWritesEveryPayloadFileBelowTheProgram()
        {
            var assembly = typeof(FileManager).Assembly;
            var payload = assembly.GetManifestResourceNames().Where(n => n.StartsWith(@"Hotfixes\")).ToList();
            Assert.NotEmpty(payload);
            try
            {
                FileManager.ExtractResources();
                foreach (var name in payload)
                {
                    using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                        Assert.Equal(reader.ReadToEnd(), File.ReadAllText(Path.Combine(Application.StartupPath, name.Replace('\\', '/'))));
                }
            }
            finally
            {
                // Deleting in finally removes the extracted tree even when an assertion fails.
                Directory.Delete(Path.Combine(Application.StartupPath, "Hotfixes"), true);
            }
        }

        [Fact]
        public void EachRealmGetsItsOwnPayloadFiles()
        {
            // Each realm gets a different second file: SAML20SPInit.aspx for NorsaNo0 and
            // bin\patchinfo.txt for NorsaNo3. Ordinal sorting makes the comparison independent of
            // the order FileManager returns them in.
            Assert.Equal(new[] { InRealm("NorsaNo0", "Global.asax"), InRealm("NorsaNo0", "SAML20SPInit.aspx") },
                FileManager.GetRealmFilesRelatedToHotfix("NorsaNo0").OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(new[] { InRealm("NorsaNo3", "Global.asax"), InRealm("NorsaNo3", @"bin\patchinfo.txt") },
                FileManager.GetRealmFilesRelatedToHotfix("NorsaNo3").OrderBy(f => f, StringComparer.Ordinal));
        }

        [Fact]
        public void CheckSHA1FlagsAListedFileWhoseHashIsNotListed()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "hotfix");
            // The hash is turned into lowercase hex with no dashes, the form the sha1 attribute
            // holds here.
            var sha1 = BitConverter.ToString(SHA1.Create().ComputeHash(File.ReadAllBytes(file))).Replace("-", "").ToLower();

            // A file is expected to stay unflagged when its hash is one of several listed values.
            // It is flagged when the list lacks that hash, and not flagged at all when the entry
            // names a different file.
            Assert.Empty(CheckSHA1(file, file, "0000; " + sha1 + "|1111"));
            Assert.Equal(new[] { file }, CheckSHA1(file, file, "0000,1111"));
            Assert.Empty(CheckSHA1(file, "other.aspx", "0000"));
            File.Delete(file);
        }

        private static List<string> CheckSHA1(string file, string listedName, string sha1)
        {
            var buildData = new XmlDocument();
            // The build attribute and the NorsaNo1-x element match the values passed to the
            // constructor below.
            buildData.LoadXml("<data><version build='19.12'><NorsaNo1-x><file /></NorsaNo1-x></version></data>");
            var entry = (XmlElement)buildData.SelectSingleNode("//file");
            entry.SetAttribute("name", listedName);
            entry.SetAttribute("sha1", sha1);
            var fileManager = new FileManager(buildData, "19.12", "NorsaNo1-x", "NorsaNo3");
            fileManager.CheckSHA1(file);
            return fileManager.CustomizedFiles;
        }

        private static string InRealm(string realm, string file)
        {
            return Path.Combine(FileManager.APPLIANCE_PATH, realm, file);
        }
    }
}
