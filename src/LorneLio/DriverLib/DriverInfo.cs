using System;

namespace LorneLio.DriverLib
{
    /// <summary>
    /// One device's driver as the scan found it and the update it can take; kept as XML in the
    /// driver list.
    /// </summary>
    public class DriverInfo
    {
        public int DriverId { get; set; }

        public string DriverName { get; set; }

        /// <summary>The device instance id, as cfgmgr32 knows the device.</summary>
        public string DeviceInstanceId { get; set; }

        /// <summary>The device's driver key under the Class key of the registry.</summary>
        public string DriverKey { get; set; }

        public string Url { get; set; }

        public string Md5 { get; set; }

        public string ExcludedMd5 { get; set; }

        /// <summary>The INF inside the package, with its folder in the package.</summary>
        public string AvailableInf { get; set; }

        /// <summary>The package's catalog names, separated by '|'.</summary>
        public string AvailableCatFile { get; set; }

        public string AvailableHardwareId { get; set; }

        public DateTime AvailableDate { get; set; }

        public bool bTrustedPublisher { get; set; }

        public bool IsInstalled { get; set; }

        public bool IsNeedUpdate { get; set; }

        public bool IsUpdateAvailable { get; set; }

        public bool IsNewUpdateAvailable { get; set; }
    }
}
