using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using SeldaVio.MFR.Items;
using SeldaVio.MFR.Config;
using SeldaVio.MFR.Filters;
using SeldaVio.MFR.Apply;

namespace SeldaVio.MFR
{
    /// <summary>
    /// Application-wide singleton holding paths and shared state. Current stays null until Init has
    /// run, so no member may be used before that.
    /// </summary>
    public class Context
    {
        private const string cConfigFileName = "mfrconfig.xml";
        private const string cLogFolderName = "Logs";
        private const string cAppName = "Magic File Renamer";
        private const string cAppVer = "7.4.1";
        private const int cAppVerCode = 6;
        private const string cAppUrl = "http://www.seldavio.example/mfr";
        private const string cPresetFileExtension = "mps";

        /// <summary>
        /// Upper bound for integers written to the configuration file.
        /// </summary>
        public const int ConfigMaxInt = 4000;  // max integer value when stored in the configuration file

        private static Context mContext = null;

        private Context() { }

        #region Application Info

        /// <summary>
        /// Null until Init has been called.
        /// </summary>
        public static Context Current { get { return mContext; } }

        public string AppVer { get { return cAppVer; } }

        public string AppName { get { return cAppName; } }

        public string AppNameVer { get { return AppName + " " + AppVer; } }

        public string Company { get { return "SeldaVio"; } }

        public string AppUrl { get { return cAppUrl; } }

        public string SupportEmail { get { return "mailto:support@seldavio.example"; } }

        /// <summary>
        /// The full path of this application
        /// </summary>
        public string AppPath
        {
            get
            {
                return Path.GetDirectoryName(Application.ExecutablePath);
            }
        }

        /// <summary>
        /// The path to Magic File Renamer's data files (configuration etc.)
        /// This folder is shared by all users.
        /// </summary>
        public string AppDataPath
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // Gives CommonApplicationData\SeldaVio\MFR. Config, logs and presets all live under
                // this one folder for every user.
                return Path.Combine(path, Path.Combine(Company, "MFR"));  // "C:\Documents and Settings\All Users\Application Data\SeldaVio\MFR"
            }
        }

        /// <summary>
        /// Version code should be incremented everytime the application data is changed (XML config file, folders etc)
        /// </summary>
        public int AppVerCode { get { return cAppVerCode; } }

        public string ConfigFilePath { get { return Path.Combine(AppDataPath, cConfigFileName); } }

        public string LogPath { get { return Path.Combine(AppDataPath, cLogFolderName); } }

        public string PresetFileExtension { get { return cPresetFileExtension; } }

        public string PresetLocalPath { get { return "Presets"; } }

        public string PresetPath { get { return Path.Combine(AppDataPath, PresetLocalPath); } }

        /// <summary>
        /// The path to the Application HTML help files
        /// </summary>
        public string HelpPath { get { return Path.Combine(AppPath, "Help"); } }

        #endregion

        #region Application configuration

        public FilterList AppliedFilters;
        public ConfigManager ConfigManager;
        public int LogLimit;
        public bool ProVersion;
        public RenameItemList RenameItemList;  // items to work with

        /// <summary>
        /// Call once at startup, before anything reads Context.Current. The data folder must exist
        /// before the ConfigManager is built on the config file inside it. RenameItemList must be
        /// created before RenameInfo, which receives it.
        /// </summary>
        public static void Init()
        {
            mContext = new Context();

            mContext.ProVersion = true;

            // Check and create the config directory
            string path = mContext.AppDataPath;
            // Does nothing if the folder already exists, so this is repeated on every start.
            Directory.CreateDirectory(path);
            // The folder is shared by all users, so every account needs write access to it, not
            // only the user who created it.
            Tools.SetAccessToEveryone(path);

            mContext.RenameItemList = new RenameItemList();
            mContext.AppliedFilters = new FilterList();

            ApplyContext.Current.RenameInfo = new RenameInfo(mContext.RenameItemList, true);

            ConfigManager cm = new ConfigManager(mContext.ConfigFilePath);
            XmlNode node = cm.GetConfigNode("Options");
            // 10 is the default when the option is missing from the config.
            mContext.LogLimit = cm.GetValue(node, "OptionsNode", 10);
            mContext.ConfigManager = cm;
        }

        #endregion

        public void EndSession()
        {
            ConfigManager.Save();
        }

        public string GetDataFilePath(string FileName)
        {
            return Path.Combine(this.AppDataPath, FileName);
        }

        public string GetLocalFilePath(string FileName)
        {
            return Path.Combine(this.AppPath, FileName);
        }

        public void RaiseError(string message, Exception ex)
        {
            Console.Error.WriteLine(ex == null ? message : message + ": " + ex.Message);
            Tools.Log("{0}", ex, message);
        }

    }
}
