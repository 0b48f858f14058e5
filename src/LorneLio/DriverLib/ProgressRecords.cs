using System.Collections.Generic;

namespace LorneLio.DriverLib
{
    /// <summary>One stage of an update run, as the BackgroundWorker reports it.</summary>
    public class DriverUpdateProgress
    {
        public INSTALL_STAGES Stage;
        public int Current;
        public int Total;
        public string DriverName;
        public int Percent;
        public int DriverId;
        public long BytesReceived;
        public long BytesTotal;
        public long DownloadPercent;
        public long DownloadRetry;
    }

    /// <summary>
    /// Asks the caller whether to install the untrusted drivers; the caller answers by setting
    /// InstallUntrustedDrivers, then InstallUntrustedConfirmed.
    /// </summary>
    public class UntrustedDriversPrompt
    {
        public int TrustedCount;
        public int UntrustedCount;
    }

    /// <summary>The end of an update run.</summary>
    public class DriverUpdateResult
    {
        public int InstalledCount;
        public int FailedCount;
        public int OutdatedCount;
        public bool RebootRequired;
        public bool Cancelled;
        public bool AllInstalled;
        public List<int> InstalledDriverIds;
    }
}
