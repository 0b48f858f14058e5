/*
 * Holds the fields of an update run and turns its events into records sent through
 * backgroundWorker.ReportProgress. There are three kinds of record: progress, the untrusted-driver
 * prompt and the final result. Download callbacks add the current counter, total, driver name and
 * retry count to each record. InstallationComplete appends the run to the install log and then
 * sends the result. The last scan state is saved through the shared settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using LorneLio.Base;
using LorneLio.DriverLib.Helper;
using LorneLio.Upgrader;

namespace LorneLio.DriverLib
{
    /// <summary>
    /// The state of an update run, what the caller sets and reads, and the progress it is told.
    /// </summary>
    public partial class DriverClassLibrary
    {
        /// <summary>
        /// While true, the next InstallationComplete puts strInstallSummary at the head of the log
        /// once and then clears the flag.
        /// </summary>
        private bool firstUpdate;
        private string strInstallSummary = string.Empty;
        private string strLogDetails = string.Empty;
        /// <summary>
        /// The last attempt number from the downloader; each later download record carries it as
        /// DownloadRetry.
        /// </summary>
        private int retry;
        /// <summary>
        /// With totalOutDatedDriverCnt this gives a download record's percent: counter 2 of 5 gives
        /// 40. The total must not be zero when a download reports.
        /// </summary>
        private int counter;
        private int totalOutDatedDriverCnt;
        private BackgroundWorker backgroundWorker;
        private DownloadManager fileDownloader;
        private int curDriverDownloadId;
        private string curDownloadDriverName;
        private readonly DriverHelper driverHelper = new DriverHelper();
        private Timer keepAwakeTimer;

        /// <summary>
        /// XmlSerializer reads and writes this list whole, and the update example replaces it
        /// before a run.
        /// </summary>
        public List<DriverInfo> DriverList = new List<DriverInfo>();

        // Set from the caller's thread while a run waits on them.
        public volatile bool PauseInstall;
        public volatile bool StopInstall;
        public volatile bool InstallUntrustedDrivers;
        public volatile bool InstallUntrustedConfirmed;

        /// <summary>The entries of the driver list that still need an update.</summary>
        public int OutdatedDriversCount
        {
            // Counted again on every read from the current IsNeedUpdate flags, so it follows any
            // change to the list.
            get { return DriverList.Count(d => d.IsNeedUpdate); }
        }

        private void ReportProgress(int percent, object record)
        {
            // With no worker set, every report is dropped without error. A worker that is set
            // needs WorkerReportsProgress true, or ReportProgress throws.
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(percent, record);
            }
        }

        public void bw_driver_update_progress_startUI()
        {
            // The null record marks the start; a handler must accept a null UserState.
            ReportProgress(0, null);
        }

        public void bw_driver_update_progress_updateUI(int current, int total, string driverName, INSTALL_STAGES stage, int percent, int driverId, long bytesReceived, long bytesTotal, long downloadPercent, long downloadRetry)
        {
            // The same percent goes both to the worker's ProgressPercentage and into the record.
            ReportProgress(percent, new DriverUpdateProgress
            {
                Stage = stage,
                Current = current,
                Total = total,
                DriverName = driverName,
                Percent = percent,
                DriverId = driverId,
                BytesReceived = bytesReceived,
                BytesTotal = bytesTotal,
                DownloadPercent = downloadPercent,
                DownloadRetry = downloadRetry
            });
        }

        public void bw_driver_update_progress_AskUntrusted(int trustedCount, int untrustedCount)
        {
            ReportProgress(0, new UntrustedDriversPrompt { TrustedCount = trustedCount, UntrustedCount = untrustedCount });
        }

        public void bs_driver_update_progress_finishUI(int installedCount, int failedCount, int outdatedCount, bool rebootRequired, bool cancelled, bool allInstalled, List<int> installedDriverIds)
        {
            ReportProgress(100, new DriverUpdateResult
            {
                InstalledCount = installedCount,
                FailedCount = failedCount,
                OutdatedCount = outdatedCount,
                RebootRequired = rebootRequired,
                Cancelled = cancelled,
                AllInstalled = allInstalled,
                InstalledDriverIds = installedDriverIds
            });
        }

        /// <summary>A progress record for the package that is being downloaded.</summary>
        private void ReportDownload(INSTALL_STAGES stage, long bytesReceived, long bytesTotal, long downloadPercent)
        {
            // Percent is integer division of the driver count, so it moves per driver; the bytes
            // give the detail within one download.
            bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, curDownloadDriverName, stage, counter * 100 / totalOutDatedDriverCnt, curDriverDownloadId, bytesReceived, bytesTotal, downloadPercent, retry);
        }

        private void fileDownloader_DownloadProgress(long bytesReceived, long bytesTotal)
        {
            // 512 of 2048 bytes gives 25; an unknown total of 0 gives 0, not a division by zero.
            ReportDownload(INSTALL_STAGES.DOWNLOADING, bytesReceived, bytesTotal, bytesTotal > 0 ? bytesReceived * 100 / bytesTotal : 0);
        }

        private void fileDownloader_DownloadRetry(int attempt)
        {
            // Stored before the report so this record and later ones carry the new attempt.
            retry = attempt;
            ReportDownload(INSTALL_STAGES.DOWNLOAD_RETRY, 0, 0, 0);
        }

        private void fileDownloader_DownloadCompleted(eDownloadStatus status)
        {
            // Every status other than Success is reported as DOWNLOAD_FAILED.
            ReportDownload(status == eDownloadStatus.Success ? INSTALL_STAGES.DOWNLOAD_COMPLETED : INSTALL_STAGES.DOWNLOAD_FAILED, 0, 0, 0);
        }

        /// <summary>
        /// Writes the run to the install log (the machine header on the first update, each driver's
        /// result, the details gathered) and reports the end.
        /// </summary>
        public void InstallationComplete(List<DriverUpdate> driverUpdates, bool bRebootRequired, bool bCancelled)
        {
            StringBuilder sbLog = new StringBuilder();
            if (firstUpdate)
            {
                sbLog.Append(strInstallSummary);
                firstUpdate = false;
            }
            foreach (DriverUpdate du in driverUpdates)
            {
                // Installed is checked first, so a package that was both downloaded and installed
                // is logged as installed.
                sbLog.AppendLine(DateTime.Now + ": " + du.DriverInfo.DriverName + ": " + (du.IsPackageInstalled ? "installed" : du.IsPackageDownloaded ? "not installed" : "not downloaded"));
            }
            // The gathered details follow the per-driver lines.
            sbLog.Append(strLogDetails);
            Directory.CreateDirectory(Path.GetDirectoryName(GlobalObjects.GetInstallLogPath()));
            // The log is appended, so earlier runs stay in the file.
            File.AppendAllText(GlobalObjects.GetInstallLogPath(), sbLog.ToString());

            List<int> lstInstalledDriverIds = driverUpdates.Where(du => du.IsPackageInstalled).Select(du => du.DriverInfo.DriverId).ToList();
            // The failed count is all updates minus installed ones; with 3 updates and 2 installed
            // it is 1 and AllInstalled is false. An empty, uncancelled run gives AllInstalled
            // true.
            bs_driver_update_progress_finishUI(lstInstalledDriverIds.Count, driverUpdates.Count - lstInstalledDriverIds.Count, OutdatedDriversCount, bRebootRequired, bCancelled, !bCancelled && lstInstalledDriverIds.Count == driverUpdates.Count, lstInstalledDriverIds);
        }

        public void SaveDriverList()
        {
            WriteDriverList(Path.Combine(GlobalObjects.GetDataFolder(), "driverlist.xml"));
        }

        public void SaveDriverListForDebugOnly(string fileName)
        {
            WriteDriverList(Path.Combine(GlobalObjects.GetLogFolder(), fileName));
        }

        private void WriteDriverList(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Create truncates any earlier list, so the file holds only the current
            // DriverList.
            using (FileStream fs = File.Create(path))
            {
                new XmlSerializer(typeof(List<DriverInfo>)).Serialize(fs, DriverList);
            }
        }

        public void UpdateScanStausAfterUpdate()
        {
            // Save writes all the general settings, not only the scan status.
            GetScanStatus().UpdateDate = DateTime.Now;
            GlobalObjects.GENERAL_SETTINGS.Save();
        }

        public void UpdateRescanScanStaus()
        {
            GetScanStatus().OutdatedDriversCount = OutdatedDriversCount;
            GlobalObjects.GENERAL_SETTINGS.Save();
        }

        private static ScanStatus GetScanStatus()
        {
            // A missing status is created and stored in the settings, so the Save that follows
            // persists it.
            return GlobalObjects.GENERAL_SETTINGS.LastScanStatus ?? (GlobalObjects.GENERAL_SETTINGS.LastScanStatus = new ScanStatus());
        }
    }
}
