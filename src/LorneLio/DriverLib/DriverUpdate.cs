using System;
using System.IO;
using LorneLio.Base;

namespace LorneLio.DriverLib
{
    /// <summary>
    /// One driver in an update run: where its package is saved and unpacked, and how far it got.
    /// </summary>
    public class DriverUpdate
    {
        public DriverInfo DriverInfo;

        public string InstallerPath;

        public string InstallerName;

        /// <summary>
        /// A folder named after the driver inside the extract folder; dpinst.xml names the same
        /// folder.
        /// </summary>
        public string ExtractionPath;

        public bool IsPackageDownloaded;

        public bool IsPackageInstalled;

        public DriverUpdate(int id, DriverInfo driverInfo)
        {
            DriverInfo = driverInfo;
            InstallerName = Path.GetFileName(new Uri(driverInfo.Url).LocalPath);
            InstallerPath = Path.Combine(GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadFolder, Path.GetFileNameWithoutExtension(InstallerName));
            ExtractionPath = GlobalObjects.GetInstallTempExtractPath() + @"\" + DriverClassLibrary.RemoveSpecialChar(driverInfo.DriverName, id.ToString()).Replace(" ", "-");
        }
    }
}
