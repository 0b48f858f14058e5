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

        public static cGeneralSettings Load()
        {
            if (!File.Exists(GlobalObjects.GetSettingsPath()))
            {
                return new cGeneralSettings();
            }
            using (FileStream fs = File.OpenRead(GlobalObjects.GetSettingsPath()))
            {
                return (cGeneralSettings)new XmlSerializer(typeof(cGeneralSettings)).Deserialize(fs);
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(GlobalObjects.GetDataFolder());
            using (FileStream fs = File.Create(GlobalObjects.GetSettingsPath()))
            {
                new XmlSerializer(typeof(cGeneralSettings)).Serialize(fs, this);
            }
        }
    }
}
