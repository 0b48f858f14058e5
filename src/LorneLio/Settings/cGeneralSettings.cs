using System.IO;
using System.Xml.Serialization;
using LorneLio.Base;

namespace LorneLio.Settings
{
    /// <summary>
    /// The general settings, kept as XML in the data folder; a missing file or value keeps the
    /// default.
    /// </summary>
    public class cGeneralSettings
    {
        [XmlIgnore]
        public string strSettingsPath;

        public string urlDriverDownloadFolder = Path.Combine(GlobalObjects.GetDataFolder(), "Downloads");

        /// <summary>
        /// Driver Urls on the Amazon download host are pointed here when it is set.
        /// </summary>
        public string urlDriverDownloadBase = string.Empty;

        public bool AutoRestorePoint = true;

        public ScanStatus LastScanStatus;

        public ScanStatus GetLastScanStaus()
        {
            return LastScanStatus;
        }

        public static cGeneralSettings Load(string path)
        {
            cGeneralSettings oSettings = new cGeneralSettings();
            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    oSettings = (cGeneralSettings)new XmlSerializer(typeof(cGeneralSettings)).Deserialize(fs);
                }
            }
            oSettings.strSettingsPath = path;
            return oSettings;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(strSettingsPath));
            using (FileStream fs = File.Create(strSettingsPath))
            {
                new XmlSerializer(typeof(cGeneralSettings)).Serialize(fs, this);
            }
        }
    }
}
