/*
 * xUnit tests of Config's loading, saving and folder property, all against the test runner's own
 * configuration file. For loading, a temporary copy of that file is edited and handed as the
 * configuration of a new AppDomain. Load runs inside that domain and returns the loaded values
 * through AppDomain data, so every check sees a fresh load. The save test edits the runner's file
 * in place and restores its text and the working directory afterwards.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace Evisnap.Tests
{
    public class ConfigTests
    {
        // The file that LoadConfigFile reads; the tests' runner is started so that SaveConfigFile writes it too.
        static readonly string SettingsFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

        /// <summary>
        /// Loads a new document on each call, so edits stay in memory until Save is called.
        /// </summary>
        static XmlDocument Settings()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(SettingsFile);
            return xmlDocument;
        }

        // LoadConfigFile reads the settings once a process (Mono refreshes no section): each load runs in
        // an AppDomain of its own, on a copy of the settings with these values (no folder keys for a null folder).
        static object[] LoadWith(string outputFlag, string ratio, string formatType, string folder)
        {
            XmlDocument xmlDocument = Settings();
            Config.SetXmlDocumentFromKeyValue(xmlDocument, "EXCEL_OUTPUT_FLAG", outputFlag);
            Config.SetXmlDocumentFromKeyValue(xmlDocument, "EXCEL_IMAGE_RATIO", ratio);
            Config.SetXmlDocumentFromKeyValue(xmlDocument, "IMAGE_FORMAT_TYPE", formatType);
            XmlNode appSettings = xmlDocument.SelectSingleNode("/configuration/appSettings");
            // A null folder removes both keys, so the runner's file must hold them; otherwise
            // SelectSingleNode gives null and RemoveChild fails.
            foreach (string key in new[] { "EXCEL_FOLDER", "IMAGE_FOLDER" })
                if (folder == null)
                    appSettings.RemoveChild(appSettings.SelectSingleNode("add[@key='" + key + "']"));
                else
                    Config.SetXmlDocumentFromKeyValue(xmlDocument, key, folder);
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            // GetTempFileName creates an empty file, which Save overwrites; finally deletes it
            // only after the domain is unloaded.
            setup.ConfigurationFile = Path.GetTempFileName();
            xmlDocument.Save(setup.ConfigurationFile);
            AppDomain domain = AppDomain.CreateDomain("settings", null, setup);
            try
            {
                // DoCallBack runs the static Load inside the new domain, so LoadConfigFile sees
                // only that domain's configuration file.
                domain.DoCallBack(Load);
                return (object[])domain.GetData("loaded");
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(setup.ConfigurationFile);
            }
        }

        static void Load()
        {
            Config.LoadConfigFile();
            // ImageFormatType is cast to int so it equals the plain ints in the expected arrays.
            AppDomain.CurrentDomain.SetData("loaded", new object[] {
                Config.ExcelOutputFlag, Config.ExcelImageRatio, (int)Config.ImageFormatType,
                Config.ExcelFileName, Config.ExcelCommentDatetimeFormat, Config.ExcelFolder, Config.ImageFolder });
        }

        [Fact]
        public void LoadConfigFileReadsTheSettingsAndFallsBackOnUnparsableOrMissingValues()
        {
            // Valid input is kept: "0" gives false, "50" gives 50, "2" gives 2, and "out" comes
            // back as "out\\". The file name and date format are not set by LoadWith, so both rows
            // expect the same values for them.
            Assert.Equal(new object[] { false, 50, 2, "EVI", "yyyy/MM/dd HH:mm:ss.fff", "out\\", "out\\" }, LoadWith("0", "50", "2", "out"));
            // Unparsable or out-of-range input falls back: "x" gives true, "abc" gives 75 and "9"
            // gives 0, while missing folder keys give ".\\".
            Assert.Equal(new object[] { true, 75, 0, "EVI", "yyyy/MM/dd HH:mm:ss.fff", ".\\", ".\\" }, LoadWith("x", "abc", "9", null));
        }

        [Fact]
        public void SaveConfigFileWritesChangedValuesAndAddsNoKey()
        {
            string original = File.ReadAllText(SettingsFile);
            string workingDirectory = Environment.CurrentDirectory;
            try
            {
                XmlDocument xmlDocument = Settings();
                XmlNode appSettings = xmlDocument.SelectSingleNode("/configuration/appSettings");
                // IMAGE_FOLDER is removed first so the test can check that saving does not add
                // back a key that is absent.
                appSettings.RemoveChild(appSettings.SelectSingleNode("add[@key='IMAGE_FOLDER']"));
                xmlDocument.Save(SettingsFile);
                Config.ExcelFileName = "SAVED";
                Config.ExcelCommentFlag = false;

                // Started from another folder, the program still saves the settings it read.
                Environment.CurrentDirectory = Path.GetTempPath();
                // The working directory is moved away, so a save that used a relative path would
                // miss the file that is checked below; the test expects 0 from a successful save.
                Assert.Equal(0, Config.SaveConfigFile());

                appSettings = Settings().SelectSingleNode("/configuration/appSettings");
                Assert.Equal("SAVED", appSettings.SelectSingleNode("add[@key='EXCEL_FILE_NAME']/@value").Value);
                Assert.Equal("0", appSettings.SelectSingleNode("add[@key='EXCEL_COMMENT_FLAG']/@value").Value);
                Assert.Null(appSettings.SelectSingleNode("add[@key='IMAGE_FOLDER']"));
                // The test expects the 14 add elements left after the removal; any key that the
                // save added would raise the count.
                Assert.Equal(14, appSettings.SelectNodes("add").Count);
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
                // Runs even when an assertion fails, so later tests read the original settings
                // from the original folder.
                File.WriteAllText(SettingsFile, original);
            }
        }

        [Fact]
        public void ExcelFolderEndsWithABackslashAndIgnoresEmptyValues()
        {
            // These values change Config's static state, which other tests in the run share.
            Config.ExcelFolder = "out";
            Assert.Equal("out\\", Config.ExcelFolder);
            Config.ExcelFolder = "";
            Assert.Equal("out\\", Config.ExcelFolder);
            Config.ExcelFolder = "in\\";
            Assert.Equal("in\\", Config.ExcelFolder);
        }
    }
}
