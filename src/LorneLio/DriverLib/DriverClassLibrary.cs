/*
 * Runs one full driver update pass for a chosen set of driver ids. It stages the dpinst tool,
 * downloads or reuses each installer, backs up the affected drivers, optionally makes a restore
 * point, checks each package's catalog trust, installs trusted packages before untrusted ones,
 * then saves the results and removes temporary folders. Progress goes out through
 * bw_driver_update_progress_updateUI stage calls. Pause, stop and the untrusted-driver answer come
 * in through the PauseInstall, StopInstall, InstallUntrustedConfirmed and InstallUntrustedDrivers
 * members, which this method polls. State is shared with the rest of the partial class through
 * fields such as backgroundWorker, counter and strLogDetails, and DriverList entries are changed
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using LorneLio.Base;
using LorneLio.Upgrader;
using LorneLio.DriverLib.Helper;
using LorneLio.Utility;
using LorneLio.Settings;

namespace LorneLio.DriverLib
{
    public partial class DriverClassLibrary
    {
        /// <summary>
        /// Returns true once the install loop has run to its end, even if single drivers failed or
        /// were skipped. Returns false when the run is stopped before installing, when no package
        /// could be obtained, or when an exception reaches the outer catch. The worker passed by
        /// reference is kept in the backgroundWorker field, and the stop checks are honoured only
        /// while that field is non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateDrivers(IntPtr hwndParent, List<int> driverIds, ref BackgroundWorker workerThread)
        {
            try
            {
                string strInstallPath;

                // The progress UI and the keep-awake timer are started before anything else. The
                // finally block stops the timer on every exit path, including the early returns.
                bw_driver_update_progress_startUI();
                bool bCancelled = false;
                StartKeepAwakeTimer();

                //on the first install, put an initial welcome message to the logs
                ScanStatus oLastScan = GlobalObjects.GENERAL_SETTINGS.GetLastScanStaus();
                // A missing last-scan status, or one whose UpdateDate is still DateTime.MinValue,
                // is taken to mean no update has run before. Only in that case is the first-run
                // header built and the application log path set.
                if (oLastScan == null || oLastScan.UpdateDate == null || oLastScan.UpdateDate == DateTime.MinValue)
                {
                    firstUpdate = true;
                    // The header holds the time, computer name, OS, processor and memory, with
                    // separator lines between them. It goes into strInstallSummary for use by
                    // other members, and this method never writes it out.
                    strInstallSummary = Environment.NewLine + "Driver Update Maxx first installation" + Environment.NewLine;
                    strInstallSummary += "==============================================" + Environment.NewLine + Environment.NewLine;
                    strInstallSummary += StringLoader.GetString("STR_TIME") + @": " + DateTime.Now.ToString() + Environment.NewLine;
                    strInstallSummary += "Computer: " + GlobalObjects.oHardwareDetails.ComputerName + Environment.NewLine;
                    strInstallSummary += "Operating System: " + GlobalObjects.oHardwareDetails.OS + Environment.NewLine;
                    strInstallSummary += "Processor: " + GlobalObjects.oHardwareDetails.processorDetails.ProcessorName + Environment.NewLine;
                    strInstallSummary += StringLoader.GetString("STR_MEMORY_MB") + @": " + GlobalObjects.oHardwareDetails.PhysicalMemory + Environment.NewLine + Environment.NewLine;
                    strInstallSummary += "History:" + Environment.NewLine;
                    strInstallSummary += "==============================================" + Environment.NewLine + Environment.NewLine;
                    GlobalObjects.AppLogger.SetLogPath(GlobalObjects.GetInstallLogPath());
                }

                // The ids are joined with commas for the log, so ids 3 and 7 log as "3,7".
                GlobalObjects.AppLogger.WriteLogVerbose("UpdateDrivers: strInstallPath={0}", string.Join(",", driverIds.Select(x => x.ToString()).ToArray()));
                // The untrusted-driver answer is reset so that the prompt in the install loop is
                // shown again on this run instead of reusing an earlier choice.
                InstallUntrustedConfirmed = false;
                InstallUntrustedDrivers = false;
                retry = 0;
                // strLogDetails collects timestamped messages for this run. It is appended to the
                // restore log if the run is cancelled.
                strLogDetails = string.Empty;

                // totalOutDatedDriverCnt is the divisor of every percentage below. It comes from
                // the requested ids, not from the matched updates, so ids with no DriverList entry
                // still count toward the total.
                totalOutDatedDriverCnt = driverIds.Count;
                backgroundWorker = workerThread;
                // The first progress report uses driver id -1 and no name, because no driver is
                // being worked on yet.
                bw_driver_update_progress_updateUI(0, driverIds.Count, "", INSTALL_STAGES.CONNECT_TO_SERVER, 0, -1, 0, 0, 0, 0);
                strInstallPath = GlobalObjects.GetInstallTempPath();

                string dpInstallationPath = GlobalObjects.GetDPInstallationPath();
                string dpDestinationPath = GlobalObjects.GetDPDestinationPath(true, strInstallPath);

                // The dpinst executable is copied only if it exists at its install location. Only
                // a refused copy is handled here, and any other copy error ends the whole run
                // through the outer catch.
                if (File.Exists(dpInstallationPath))
                {
                    try
                    {
                        CopyFileWithPermission(dpInstallationPath, dpDestinationPath);
                        GlobalObjects.AppLogger.WriteLogVerbose("Copied dpinst files from {0} to {1}", dpInstallationPath, dpDestinationPath);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        GlobalObjects.AppLogger.LogException("Failed to copy dpnst files due to", ex);
                        //copy to user's temp folder as last resort
                        strInstallPath = Path.Combine(Path.GetTempPath(), GlobalObjects.GetProductName());
                        dpDestinationPath = GlobalObjects.GetDPDestinationPath(true, strInstallPath);
                        if (File.Exists(dpInstallationPath))
                        {
                            CopyFileWithPermission(dpInstallationPath, dpDestinationPath);
                            GlobalObjects.AppLogger.WriteLogVerbose("Copied dpinst files from {0} to {1}", dpInstallationPath, dpDestinationPath);
                        }
                    }
                }

                UpdateAmazonDriverUrls();

                //ensure we have added all previous donwloaded drivers info during scanning. this is neccessry when we select selected drivers
                GlobalObjects.AppLogger.WriteLogVerbose("UpdateDrivers: driverUpdates");
                // The join keeps the order of driverIds. An id with no DriverList entry is
                // dropped, and an id that occurs twice, or that matches two DriverList entries,
                // yields more than one DriverUpdate.
                List<DriverUpdate> driverUpdates = (from id in driverIds join driver in DriverList on id equals driver.DriverId select new DriverUpdate(id, driver)).ToList();
                GlobalObjects.AppLogger.WriteLogVerbose("UpdateDrivers: driverUpdates found count {0}", driverUpdates.Count);

                //download the available drivers
                GlobalObjects.AppLogger.WriteLogVerbose("check_for_oldversion_cabfiles");

                //make sure the destination folder exists
                if (!Directory.Exists(GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadFolder))
                {
                    GlobalObjects.AppLogger.WriteLogVerbose("Creating driver install path: {0}", GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadFolder);
                    GlobalObjects.AppLogger.WriteLogVerbose("Creating folder");
                    // The folder is created before the Directory.GetFiles scan below, because
                    // GetFiles throws on a folder that does not exist.
                    Directory.CreateDirectory(GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadFolder);
                }

                // These are installers already in the download folder, except the console
                // application. Each Value is the path with the download folder text removed, e.g.
                // "C:\dl\a\setup.exe" becomes "\a\setup.exe". The copy below compares that Value's
                // file name with InstallerName.
                List<KeyValuePair<string, string>> lstInstallerFiles = Directory.GetFiles(GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadFolder, "*.exe", SearchOption.AllDirectories).Where(fn => !string.Equals(Path.GetFileName(fn), GlobalObjects.GetConsoleApplicationName(), StringComparison.OrdinalIgnoreCase)).Select(x => new KeyValuePair<string, string>(x, x.Replace(GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadFolder, ""))).ToList();

                GlobalObjects.AppLogger.WriteLogVerbose("pfnProgressCallback is set for DownloadManager");
                // A new DownloadManager is made for each run. Its progress, completed and retry
                // events feed this class's handlers, which use curDriverDownloadId and
                // curDownloadDriverName to tell which driver is being fetched.
                fileDownloader = new DownloadManager();
                fileDownloader.DownloadProgress += this.fileDownloader_DownloadProgress;
                fileDownloader.DownloadCompleted += this.fileDownloader_DownloadCompleted;
                fileDownloader.DownloadRetry += this.fileDownloader_DownloadRetry;

                // counter is 1-based so that the first driver reports progress as 1 of N. For
                // example, with three drivers the second one reports 2 * 100 / 3, which integer
                // division makes 66.
                counter = 1;

                GlobalObjects.AppLogger.WriteLogVerbose("Beginning Download");
                #region "Download section"
                foreach (DriverUpdate driverUpdate in driverUpdates)
                {
                    eDownloadStatus iStat;
                    retry = 0;

                    // When several updates share one InstallerPath, every one of them gets a
                    // numbered suffix so that their files do not collide. For example, two updates
                    // with path "X" become "X-1" and "X-2". After this, the current update's path
                    // is unique unless a renamed path matches another one.
                    if (driverUpdates.Count(x => x.InstallerPath == driverUpdate.InstallerPath) > 1)
                    {
                        List<DriverUpdate> duList = driverUpdates.Where(x => x.InstallerPath == driverUpdate.InstallerPath).ToList();
                        int i = 1;
                        foreach (DriverUpdate du in duList)
                        {
                            du.InstallerPath = du.InstallerPath + "-" + i.ToString();
                            i++;
                        }
                    }

                    GlobalObjects.AppLogger.WriteLogVerbose("Begin download of {0}", driverUpdate.DriverInfo.DriverName);

                    while (PauseInstall) Thread.Sleep(250);

                    #region "StopInstall"
                    // On stop, the cancel message is appended to the restore log,
                    // InstallationComplete is told the run was cancelled, and the worker field is
                    // cleared so that later checks cannot fire again.
                    if (backgroundWorker != null && StopInstall)
                    {
                        strLogDetails = strLogDetails + DateTime.Now.ToString() + @": " + StringLoader.GetString(@"STR_CANCELLED_BY_USER") + Environment.NewLine;
                        File.AppendAllText(GlobalObjects.GetInstallRestoreLogPath(), strLogDetails, Encoding.Unicode);
                        InstallationComplete(driverUpdates, false, true);
                        backgroundWorker = null;
                        GlobalObjects.AppLogger.WriteLogVerbose("Installation was cancelled while downloading {0}", driverUpdate.DriverInfo.DriverName);
                        return false;
                    }
                    #endregion

                    try
                    {
                        // These fields name the driver for the download event handlers while its
                        // file is being fetched.
                        curDriverDownloadId = driverUpdate.DriverInfo.DriverId;
                        curDownloadDriverName = driverUpdate.DriverInfo.DriverName;

                        cUpgrade c = new cUpgrade
                        {
                            LocalSavePath = Path.Combine(driverUpdate.InstallerPath, driverUpdate.InstallerName),
                            UpgradeUrl = driverUpdate.DriverInfo.Url,
                            Md5Hash = driverUpdate.DriverInfo.Md5
                        };

                        if (!Directory.Exists(driverUpdate.InstallerPath))
                        {
                            Directory.CreateDirectory(driverUpdate.InstallerPath);
                        }

                        // look for an installer with the same location in this update or
                        // an exe with the same file name in the download folder - then use that to copy over
                        if (!File.Exists(c.LocalSavePath) || string.Compare(c.LocalSavePath.GetMD5Hash(), driverUpdate.DriverInfo.Md5, true) != 0)
                        {
                            #region "Copy file locally instead of downloading"
                            // A local source is searched for first among the other updates in this
                            // run that have the same InstallerPath.
                            var previousVersion = driverUpdates.FirstOrDefault(du => du.InstallerPath == driverUpdate.InstallerPath && du != driverUpdate);
                            string previousVersionPath = previousVersion != null ? Path.Combine(previousVersion.InstallerPath, previousVersion.InstallerName) : null;

                            if (previousVersion == null)
                            {
                                // Next the pre-existing executables are searched by file name.
                                // FirstOrDefault on this list of KeyValuePair structs returns a
                                // default pair when nothing matches. Its Key is then null, so
                                // previousVersionPath stays empty and the driver is downloaded.
                                var kpOldExe = lstInstallerFiles.FirstOrDefault(n => string.Compare(Path.GetFileName(n.Value), driverUpdate.InstallerName, true) == 0);
                                previousVersionPath = kpOldExe.Key;
                            }

                            if (!string.IsNullOrEmpty(previousVersionPath))
                            {
                                try
                                {
                                    // A successful copy marks the package as downloaded and
                                    // advances counter itself, because the continue skips the
                                    // increment at the end of the loop. A failed copy is only
                                    // logged, and the code falls through to the download.
                                    CopyFileWithPermission(previousVersionPath, c.LocalSavePath);
                                    GlobalObjects.AppLogger.WriteLogVerbose("Copying from {0} to {1}", previousVersionPath, c.LocalSavePath);
                                    driverUpdate.IsPackageDownloaded = true;
                                    bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, curDownloadDriverName, INSTALL_STAGES.ALREADY_DOWNLOADED, counter * 100 / totalOutDatedDriverCnt, curDriverDownloadId, 0, 0, 0, 0);

                                    Thread.Sleep(500);
                                    counter++;
                                    continue;
                                }
                                catch (Exception ex)
                                {
                                    GlobalObjects.AppLogger.LogException("Error during UpdateDrivers", ex);
                                }
                            }
                            #endregion

                            GlobalObjects.AppLogger.WriteLogVerbose("Downloading from {0} to {1}", c.UpgradeUrl, c.LocalSavePath);
                            // IsPackageDownloaded is true only for eDownloadStatus.Success. Every
                            // other status leaves the package out of the backup, the checks and
                            // the install.
                            iStat = fileDownloader.DownloadResumableFileWithRetry(c, true, true, true);

                            driverUpdate.IsPackageDownloaded = (iStat == eDownloadStatus.Success);
                        }
                        else
                        {
                            GlobalObjects.AppLogger.WriteLogVerbose("File already exists {0}", c.LocalSavePath);
                            driverUpdate.IsPackageDownloaded = true;
                            // The progress report for a reused file has the same shape as the one
                            // for a copied file. The 500 ms pause appears to keep each step
                            // visible in the progress display.
                            bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, curDownloadDriverName, INSTALL_STAGES.ALREADY_DOWNLOADED, counter * 100 / totalOutDatedDriverCnt, curDriverDownloadId, 0, 0, 0, 0);
                            Thread.Sleep(500);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error for one driver is logged, that driver is marked as not
                        // downloaded, and the loop moves on to the next driver.
                        driverUpdate.IsPackageDownloaded = false;
                        GlobalObjects.AppLogger.LogException("Error during download of driver", ex);
                    }

                    counter++;
                    GlobalObjects.AppLogger.WriteLogVerbose("Download completed for {0}", driverUpdate.DriverInfo.DriverName);
                }
                #endregion

                GlobalObjects.AppLogger.WriteLogVerbose("Downloads completed");
                // The progress and completed handlers are detached before the manager reference is
                // dropped.
                fileDownloader.DownloadProgress -= this.fileDownloader_DownloadProgress;
                fileDownloader.DownloadCompleted -= this.fileDownloader_DownloadCompleted;
                fileDownloader = null;

                #region "StopInstall"
                while (PauseInstall)
                    Thread.Sleep(250);

                if (backgroundWorker != null && StopInstall)
                {
                    strLogDetails = strLogDetails + DateTime.Now.ToString() + @": " + StringLoader.GetString(@"STR_CANCELLED_BY_USER") + Environment.NewLine;
                    File.AppendAllText(GlobalObjects.GetInstallRestoreLogPath(), strLogDetails, Encoding.Unicode);
                    InstallationComplete(driverUpdates, false, true);
                    backgroundWorker = null;
                    GlobalObjects.AppLogger.WriteLogVerbose("The user cancelled the quiet installation");
                    return false;
                }
                #endregion

                // If no package at all is available, the run ends as neither rebooting nor
                // cancelled and returns false. This also covers an empty id list, so the
                // percentage divisions never run with a total of zero.
                if (driverUpdates.Count(du => du.IsPackageDownloaded) == 0)
                {
                    InstallationComplete(driverUpdates, false, false);
                    return false;
                }

                #region "Make System Backup"
                bw_driver_update_progress_updateUI(0, totalOutDatedDriverCnt, "", INSTALL_STAGES.BACKUP_STARTED, 0, 0, 0, 0, 0, 0);
                // Only the drivers whose packages were obtained are backed up. The worker is
                // passed by reference, so the backup works with the same field this method checks
                // for cancellation.
                BackupSelectedDrivers(ref backgroundWorker, driverUpdates.Where(du => du.IsPackageDownloaded).Select(du => du.DriverInfo).ToList(), true);
                bw_driver_update_progress_updateUI(0, totalOutDatedDriverCnt, "", INSTALL_STAGES.BACKUP_FINISHED, 0, 0, 0, 0, 0, 0);

                #region "StopInstall"
                while (PauseInstall)
                    Thread.Sleep(250);

                if (backgroundWorker != null && StopInstall)
                {
                    strLogDetails = strLogDetails + DateTime.Now.ToString() + @": " + StringLoader.GetString(@"STR_CANCELLED_BY_USER") + Environment.NewLine;
                    File.AppendAllText(GlobalObjects.GetInstallRestoreLogPath(), strLogDetails, Encoding.Unicode);
                    InstallationComplete(driverUpdates, false, true);
                    backgroundWorker = null;
                    GlobalObjects.AppLogger.WriteLogVerbose("The user cancelled the quiet installation");
                    return false;
                }
                #endregion

                // The restore point is made only when the setting asks for it. A failure is
                // reported as a progress stage and does not stop the install.
                if (GlobalObjects.GENERAL_SETTINGS.AutoRestorePoint)
                {
                    bw_driver_update_progress_updateUI(0, totalOutDatedDriverCnt, "", INSTALL_STAGES.CREATING_SYSTEM_RESTORE_POINT, 0, 0, 0, 0, 0, 0);
                    SysRestore.EnableSystemResoreProtection();
                    if (CreateSystemRestorePoint()) bw_driver_update_progress_updateUI(0, totalOutDatedDriverCnt, "", INSTALL_STAGES.CREATED_SYSTEM_RESTORE_POINT, 0, 0, 0, 0, 0, 0);
                    else bw_driver_update_progress_updateUI(0, totalOutDatedDriverCnt, "", INSTALL_STAGES.FAILED_SYSTEM_RESTORE_POINT, 0, 0, 0, 0, 0, 0);
                }
                #endregion

                //integrity check if cat file is valid
                GlobalObjects.AppLogger.WriteLogVerbose("Starting catalog file integrity checks");
                bw_driver_update_progress_updateUI(0, totalOutDatedDriverCnt, "", INSTALL_STAGES.INTEGRITY_CHECK_STARTED, 0, 0, 0, 0, 0, 0);
                try
                {
                    // Catalog trust is set here for each downloaded driver. bTrustedPublisher
                    // keeps whatever value it already had when no catalog file is found.
                    foreach (DriverUpdate driverUpdate in driverUpdates.Where(x => x.IsPackageDownloaded))
                    {
                        while (PauseInstall)
                            Thread.Sleep(250);

                        #region "StopInstall"
                        if (backgroundWorker != null && StopInstall)
                        {
                            GlobalObjects.AppLogger.WriteLogVerbose("The user cancelled the on quiet installation of driver {0}", driverUpdate.DriverInfo.DriverName);
                            backgroundWorker = null;
                            // A stop here leaves only this check loop. bCancelled stays set, so it
                            // later prevents the package cleanup and is passed to
                            // InstallationComplete.
                            bCancelled = true;
                            break;
                        }
                        #endregion
                        string value = driverUpdate.DriverInfo.AvailableCatFile;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // AvailableCatFile can list several catalogs separated by '|', so
                            // "a.cat|b.cat" is checked as two files. Each catalog that is found
                            // overwrites bTrustedPublisher, so the last one found decides the
                            // result.
                            foreach (string catfile in value.Split(new char[] { '|' }))
                            {
                                // This keeps the directory part of the INF path with its trailing
                                // backslash. For example, "x\y\d.inf" gives "x\y\", and the
                                // extracted catalog is then looked for at inf\x\y\a.cat under the
                                // extract temp path.
                                string strCatFilePath = driverUpdate.DriverInfo.AvailableInf.Substring(0, driverUpdate.DriverInfo.AvailableInf.LastIndexOf("\\") + 1);
                                string strTempPath = Path.Combine(GlobalObjects.GetInstallTempExtractPath(), "inf");
                                if (!Directory.Exists(strTempPath))
                                {
                                    Directory.CreateDirectory(strTempPath);
                                }
                                string strFilePath = Path.Combine(driverUpdate.InstallerPath, driverUpdate.InstallerName);

                                FileExtractor fe = new FileExtractor(catfile, strFilePath, strTempPath);
                                fe.Extract(null);
                                string catFilePath = Path.Combine(strTempPath, Path.Combine(strCatFilePath, catfile));

                                if (File.Exists(catFilePath))
                                {
                                    bool isTrusted = driverHelper.bIsCatFileTrusted(catFilePath);
                                    driverUpdate.DriverInfo.bTrustedPublisher = isTrusted;

                                    GlobalObjects.AppLogger.WriteLogVerbose("Checked if {0} is trusted {1}", driverUpdate.DriverInfo.DriverName, isTrusted.ToString());
                                }

                                try
                                {
                                    // The temp folder is deleted after each catalog, and the next
                                    // catalog creates it again. A failed delete is only logged.
                                    FileExtractor.DeleteDirectory(strTempPath);
                                }
                                catch (Exception ex)
                                {
                                    GlobalObjects.AppLogger.LogException("Failed to clean temp folder", ex);
                                }
                            }
                        }
                        else
                        {
                            GlobalObjects.AppLogger.WriteLogVerbose("No cat file to check");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One exception ends every remaining trust check. Drivers not yet checked keep
                    // their current trust flag, and the install still goes ahead.
                    GlobalObjects.AppLogger.LogException(@"Error during quiet install (integrity only)", ex);
                }

                bw_driver_update_progress_updateUI(0, totalOutDatedDriverCnt, "", INSTALL_STAGES.INTEGRITY_CHECK_FINISHED, 0, 0, 0, 0, 0, 0);

                //trusted driver are installed first
                driverUpdates = driverUpdates.OrderByDescending(du => du.DriverInfo.bTrustedPublisher).ToList();

                #region "StopInstall"
                while (PauseInstall)
                    Thread.Sleep(250);

                if (backgroundWorker != null && StopInstall)
                {
                    strLogDetails = strLogDetails + DateTime.Now.ToString() + @": " + StringLoader.GetString(@"STR_CANCELLED_BY_USER") + Environment.NewLine;
                    File.AppendAllText(GlobalObjects.GetInstallRestoreLogPath(), strLogDetails, Encoding.Unicode);
                    InstallationComplete(driverUpdates, false, true);
                    backgroundWorker = null;
                    GlobalObjects.AppLogger.WriteLogVerbose("The user cancelled the quiet installation");
                    return false;
                }
                #endregion

                // The existing setup log is moved aside before each DPInst run, so the log DPInst
                // writes for one driver can be taken as the restore log. The original is put back
                // right after that run.
                string strPreTempSetupFilePath = Path.Combine(driverHelper.GetDirectoryPath(10), "SETUPAPI.LOG");
                string strTempSetupFilePath = Path.Combine(driverHelper.GetDirectoryPath(10), "SETUPAPITEMP.LOG");

                // The hardware rescan runs once before the installs and once after them.
                ScanForHardwareChanges();

                counter = 1;
                // bFoundReboot gathers the restart flags of all drivers and is passed to
                // InstallationComplete at the end.
                bool bFoundReboot = false;
                GlobalObjects.AppLogger.WriteLogVerbose("Installing drivers");
                // This is a lazy query over the reordered list. The counts passed to the untrusted
                // prompt below are taken from it when the prompt is shown.
                IEnumerable<DriverUpdate> installerDrivers = driverUpdates.Where(du => du.IsPackageDownloaded);
                foreach (DriverUpdate driver in installerDrivers)
                {
                    while (PauseInstall)
                        Thread.Sleep(250);

                    #region "StopInstall"
                    if (backgroundWorker != null && StopInstall)
                    {
                        GlobalObjects.AppLogger.WriteLogVerbose("The user cancelled the on quiet installation of driver {0}", driver.DriverInfo.DriverName);
                        backgroundWorker = null;
                        bCancelled = true;
                        break;
                    }
                    #endregion
                    GlobalObjects.AppLogger.WriteLogVerbose("Beginning installation of {0}", driver.DriverInfo.DriverName);

                    // The first untrusted driver raises the prompt with the trusted and untrusted
                    // counts, then polls every 250 ms until the answer is confirmed from outside
                    // this method. Later untrusted drivers reuse that answer. A refusal skips the
                    // driver with continue, so counter does not advance for it.
                    if (driver.DriverInfo.bTrustedPublisher == false)
                    {
                        if (InstallUntrustedConfirmed == false)
                        {
                            bw_driver_update_progress_AskUntrusted(installerDrivers.Count(d => d.DriverInfo.bTrustedPublisher == true), installerDrivers.Count(d => d.DriverInfo.bTrustedPublisher == false));
                            GlobalObjects.AppLogger.WriteLogVerbose("After changed InstallUntrustedDrivers <{0}>", InstallUntrustedDrivers);
                            while (InstallUntrustedConfirmed == false)
                            {
                                // display the MsgBox and wait until it's closed
                                Thread.Sleep(250);
                            }
                        }
                        if (InstallUntrustedDrivers == false)
                        {
                            continue;
                        }
                    }

                    if (driver.IsPackageDownloaded)
                    {
                        bool alreadyInstalled = false;
                        GlobalObjects.AppLogger.WriteLogVerbose("Verifying the installer {0}", Path.Combine(driver.InstallerPath, driver.InstallerName));

                        // retCode starts as success. A driver judged already installed below
                        // therefore goes through the success path without being installed again.
                        int retCode = 1;
                        #region "already installed from first installer"
                        // This check runs only when the installer location is shared and a driver
                        // key is known. The registry DriverDate is parsed as month/day/year, and
                        // if it equals the available date, the driver is treated as already
                        // installed by an earlier driver from the same installer.
                        if (driverUpdates.Count(du => du.InstallerPath == driver.InstallerPath) > 1 && !string.IsNullOrEmpty(driver.DriverInfo.DriverKey))
                        {
                            GlobalObjects.AppLogger.WriteLogVerbose("Found more than one driver with the same update locations hence possible duplicate");
                            GlobalObjects.AppLogger.WriteLogVerbose("Begin double check for driver instllation if there are duplicates in the same installer");
                            object oVersionDate = Registry.GetValue(Path.Combine(@"SYSTEM\CurrentControlSet\Control\Class", driver.DriverInfo.DriverKey), "DriverDate", null);
                            if (oVersionDate != null)
                            {
                                if (Convert.ToDateTime(oVersionDate, new DateTimeFormatInfo() { ShortDatePattern = "MM/dd/yyyy" }) == driver.DriverInfo.AvailableDate)
                                {
                                    GlobalObjects.AppLogger.WriteLogVerbose("Driver has previously been installed just update");
                                    alreadyInstalled = true;
                                }
                            }
                        }
                        #endregion
                        curDriverDownloadId = driver.DriverInfo.DriverId;
                        if (!alreadyInstalled)
                        {
                            #region "Install via INF or DPINST"
                            try
                            {
                                bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, driver.DriverInfo.DriverName, INSTALL_STAGES.INSTALLING, counter * 100 / totalOutDatedDriverCnt, curDriverDownloadId, 0, 0, 0, 0);
                                string filePath = Path.Combine(driver.InstallerPath, driver.InstallerName);
                                // The extractor is given only the INF's file name, so "x\y\d.inf"
                                // becomes "d.inf", together with the installer path and the
                                // driver's extraction path.
                                FileExtractor fe = new FileExtractor(driver.DriverInfo.AvailableInf.Substring(driver.DriverInfo.AvailableInf.LastIndexOf("\\") + 1), filePath, driver.ExtractionPath);
                                GlobalObjects.AppLogger.WriteLogVerbose("Extracting driver files from {0}", driver.DriverInfo.DriverName);
                                if (fe.Extract(null))
                                {
                                    // The DPInst XML file is named after the driver, with special
                                    // characters removed by RemoveSpecialChar and spaces turned
                                    // into dashes.
                                    CreateDpInstXMlFile(RemoveSpecialChar(driver.DriverInfo.DriverName, driver.DriverInfo.DriverId.ToString()).Replace(" ", "-"), strInstallPath, false);
                                    string strDriverInstaller = string.Empty;

                                    if (driver.DriverInfo.bTrustedPublisher == false)
                                    {
                                        GlobalObjects.AppLogger.WriteLogVerbose("Driver {0} is not from a trusted publisher. DPInst will not be used", driver.DriverInfo.DriverName);
                                        GlobalObjects.AppLogger.WriteLogVerbose("Installing the untrusted driver manually");
                                        strDriverInstaller = "0110"; //ignore it
                                    }
                                    else
                                    {
                                        // The order of steps matters here. The current setup log
                                        // is moved aside, DPInst runs and writes a fresh log, any
                                        // old restore log is deleted, the fresh log becomes the
                                        // restore log, and the original setup log is moved back.
                                        // The restore log is then copied in full into the
                                        // application log.
                                        GlobalObjects.oHelper.MoveFile(strPreTempSetupFilePath, strTempSetupFilePath);
                                        strDriverInstaller = ExecuteDpInst(dpDestinationPath, false);
                                        if (File.Exists(GlobalObjects.GetInstallRestoreLogPath()))
                                        {
                                            //to fix backup failure when the log file was too big
                                            File.Delete(GlobalObjects.GetInstallRestoreLogPath());
                                        }
                                        GlobalObjects.oHelper.MoveFile(strPreTempSetupFilePath, GlobalObjects.GetInstallRestoreLogPath());
                                        GlobalObjects.oHelper.MoveFile(strTempSetupFilePath, strPreTempSetupFilePath); //restore the setup.log file
                                        GlobalObjects.AppLogger.WriteLogVerbose("After moving setup.log file for driver {0}", driver.DriverInfo.DriverName);
                                        GlobalObjects.AppLogger.WriteLogVerbose(File.ReadAllText(GlobalObjects.GetInstallRestoreLogPath(), Encoding.Unicode));
                                        GlobalObjects.AppLogger.WriteLogVerbose("End moving setup.log file for driver {0}", driver.DriverInfo.DriverName);
                                        GlobalObjects.AppLogger.WriteLogVerbose("Command to run: {0}", strDriverInstaller);
                                    }

                                    // The result string is read by fixed positions: characters
                                    // 0-1, 4-5 and 6-7. The four-character untrusted marker is
                                    // padded so that it reads as nothing installed.
                                    string dir_result = strDriverInstaller.Substring(0, 2);
                                    // The padding to eight characters keeps both substrings in
                                    // range for short results. For example, "0110" pads to
                                    // "01100000", which reads as dir "01", ins "00" and icm "00".
                                    string ins_result = strDriverInstaller.PadRight(8, '0').Substring(4, 2);
                                    string icm_result = strDriverInstaller.PadRight(8, '0').Substring(6, 2);

                                    // The manual path runs when both the dir and icm fields are
                                    // "00", when ins is non-zero while icm is "00", or when the
                                    // untrusted marker is present. For "0110" the first two tests
                                    // fail and only the marker test sends the driver to the manual
                                    // install.
                                    if ((dir_result == "00" && icm_result == "00") || (ins_result != "00" && icm_result == "00") || strDriverInstaller == "0110")
                                    {
                                        GlobalObjects.AppLogger.WriteLogVerbose("DPInst could not install the driver {0}", driver.DriverInfo.DriverName);
                                        GlobalObjects.AppLogger.WriteLogVerbose("Going to try to manually install");
                                        retCode = 0;
                                        // The INF is tried first from the extraction path. If it
                                        // is missing, or InstallDriver does not return 1, every
                                        // extracted file is passed to InstallDriver in turn, and
                                        // retCode ends up as the result for the last file.
                                        string installfile = Path.Combine(driver.ExtractionPath, driver.DriverInfo.AvailableInf);
                                        bool bCompleted = false;
                                        if (File.Exists(installfile))
                                        {
                                            bool bRestart = false;
                                            retCode = InstallDriver(hwndParent, installfile, driver.DriverInfo.AvailableHardwareId, ref bRestart, true, driver.DriverInfo.bTrustedPublisher);
                                            // A return code of 1 means success. Any other value is
                                            // handled as a failure after the install.
                                            if (retCode == 1)
                                            {
                                                bCompleted = true;
                                                bFoundReboot |= bRestart;
                                            }
                                        }

                                        if (!bCompleted)
                                        {
                                            foreach (string file in fe.Files)
                                            {
                                                bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, driver.DriverInfo.DriverName, INSTALL_STAGES.INSTALLING, counter * 100 / totalOutDatedDriverCnt, curDriverDownloadId, 0, 0, 0, 0);
                                                bool RestartRequired = false;
                                                retCode = InstallDriver(hwndParent, file, driver.DriverInfo.AvailableHardwareId, ref RestartRequired, true, driver.DriverInfo.bTrustedPublisher);
                                                bFoundReboot |= RestartRequired;
                                            }
                                        }
                                    }
                                    else if (dir_result == "0x" || dir_result == "80") //drivers from vendors whose installers specify an improper version string and this results in an error code - so ignore it
                                    {
                                        // retCode stays at 1 here, so this result, and any other
                                        // result that matches neither test, is recorded as a
                                        // successful install.
                                        bFoundReboot = true;
                                    }
                                }
                                else
                                {
                                    // When extraction fails, the extractor's errors are added to
                                    // strLogDetails under the localized message and the driver
                                    // counts as failed.
                                    string sErrors = string.Empty;
                                    if (fe != null && fe.Errors != null && fe.Errors.Count > 0)
                                    {
                                        sErrors = string.Join(Environment.NewLine, fe.Errors.ToArray());
                                    }
                                    strLogDetails = strLogDetails + DateTime.Now.ToString() + @": " + string.Format(StringLoader.GetString(@"STR_ERROR_EXTRACT_INSTALLER"), filePath) + Environment.NewLine + sErrors + Environment.NewLine;
                                    retCode = 0;
                                    GlobalObjects.AppLogger.WriteLogVerbose("Extraction failed: {0}", filePath);
                                    GlobalObjects.AppLogger.WriteLogVerbose("Extraction errors: {0}", sErrors);
                                }
                                // The parent of the extraction path is removed, so "C:\t\a\b"
                                // deletes "C:\t\a". This line is skipped when an exception is
                                // thrown earlier in the try block.
                                FileExtractor.DeleteDirectory(driver.ExtractionPath.Substring(0, driver.ExtractionPath.LastIndexOf("\\")));
                            }
                            catch (System.Exception ex)
                            {
                                // Any install exception is kept with its full text in
                                // strLogDetails and turns into a failure for this driver only. The
                                // loop then goes on to the next driver.
                                strLogDetails = strLogDetails + DateTime.Now.ToString() + @": " + ex.ToString() + Environment.NewLine;
                                retCode = 0;
                                GlobalObjects.AppLogger.LogException("Failed while installing", ex);
                            }
                            #endregion
                        }

                        if (retCode == 1)
                        {
                            bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, driver.DriverInfo.DriverName, INSTALL_STAGES.INSTALLING, 100, curDriverDownloadId, 0, 0, 0, 0);
                            // On success the install goes into the history, and every DriverList
                            // entry with this id has its update flags cleared, so the driver no
                            // longer shows as needing an update.
                            AddInformationToHistory(driver.DriverInfo, OPERATION_TYPE.INSTALL);
                            driver.IsPackageInstalled = true;
                            DriverList.Where(d => d.DriverId == driver.DriverInfo.DriverId).ToList().ForEach(d => { d.IsInstalled = true; d.IsNeedUpdate = false; d.IsUpdateAvailable = false; d.IsNewUpdateAvailable = false; });
                            bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, driver.DriverInfo.DriverName, INSTALL_STAGES.INSTALL_SUCCESS, 0, curDriverDownloadId, 0, 0, 0, 0);
                        }
                        else
                        {
                            // A failed untrusted driver marks the run as cancelled. That stops the
                            // package cleanup after the loop.
                            if (driver.DriverInfo.bTrustedPublisher == false)
                            {
                                // A failed untrusted driver sets bCancelled, which also skips the
                                // package cleanup after the loop.
                                bCancelled = true;
                            }
                            strLogDetails = strLogDetails + DateTime.Now.ToString() + @": " + StringLoader.GetString(@"STR_ERROR_INSTALLING") + driver.DriverInfo.DriverName + Environment.NewLine;
                            if (driver.DriverInfo.bTrustedPublisher == true)
                            {
                                GlobalObjects.AppLogger.WriteLogVerbose("Excluding the failed driver {0} from future updates", driver.DriverInfo.DriverName);
                                // A failed trusted driver has its package MD5 recorded as excluded
                                // on the first DriverList entry with its id.
                                DriverList.FirstOrDefault(d => d.DriverId == driver.DriverInfo.DriverId).ExcludedMd5 = driver.DriverInfo.Md5;
                            }
                            bw_driver_update_progress_updateUI(counter, totalOutDatedDriverCnt, driver.DriverInfo.DriverName, INSTALL_STAGES.INSTALL_FAILURE, 0, curDriverDownloadId, 0, 0, 0, 0);
                        }
                        // CheckStatusRestoreDriver runs after every attempt that gets this far,
                        // successful or not. A true result excludes the package MD5 in the same
                        // way as a trusted failure.
                        if (CheckStatusRestoreDriver(driver))
                        {
                            GlobalObjects.AppLogger.WriteLogVerbose("Driver has failed validation {0}", driver.DriverInfo.DriverName);
                            DriverList.FirstOrDefault(d => d.DriverId == driver.DriverInfo.DriverId).ExcludedMd5 = driver.DriverInfo.Md5;
                        }
                    }
                    else
                    {
                        GlobalObjects.AppLogger.WriteLogVerbose("Installer was not downloaded for driver {0}. Skipping", driver.DriverInfo.DriverName);
                    }
                    counter++;
                    GlobalObjects.AppLogger.WriteLogVerbose("Installation attempt completed for {0}", driver.DriverInfo.DriverName);
                }

                // Installed packages are cleaned up only if the run was not cancelled and the list
                // holds no untrusted driver at all, including untrusted drivers that were skipped.
                if (!bCancelled)
                {
                    if (driverUpdates.Count(du => du.DriverInfo.bTrustedPublisher == false) == 0)
                    {
                        driverUpdates.Where(du => du.IsPackageInstalled).ToList().ForEach(CleanupInstalledDriver);
                    }
                }

                ScanForHardwareChanges();
                // The changed DriverList, with its install flags and excluded hashes, is saved
                // before the scan status is updated. A second copy is written under a fixed debug
                // file name.
                SaveDriverList();
                SaveDriverListForDebugOnly("driverinfo_after_install.xml");
                UpdateScanStausAfterUpdate();
                bw_driver_update_progress_updateUI(0, 0, "", INSTALL_STAGES.CLEANING, 0, 0, 0, 0, 0, 0);

                // This removes the install temp folder, including the user temp fallback chosen
                // when the dpinst copy was refused.
                if (Directory.Exists(strInstallPath))
                {
                    // Deleting strInstallPath also removes the dpinst copy and the XML files
                    // created under it during this run.
                    FileExtractor.DeleteDirectory(strInstallPath);
                }

                bw_driver_update_progress_updateUI(0, 0, "", INSTALL_STAGES.FINISHED, 0, 0, 0, 0, 0, 0);
                // The run reports finished and returns true whatever the single results were. The
                // per-driver outcome is kept in the IsPackageInstalled flags that are passed
                // along.
                InstallationComplete(driverUpdates, bFoundReboot, bCancelled);
                return true;
            }
            catch (System.Exception ex)
            {
                // An unexpected error finishes the UI with an empty installed list and counts
                // taken from OutdatedDriversCount, then returns false.
                List<int> lstInstalledDriverIds = new List<int>();
                bs_driver_update_progress_finishUI(0, OutdatedDriversCount, OutdatedDriversCount, false, false, false, lstInstalledDriverIds);
                GlobalObjects.AppLogger.LogException(@"Error during UpdateDrivers", ex);
                return false;
            }
            finally
            {
                // This runs on every exit, including each cancelled return. The keep-awake timer
                // is stopped and the rescan status is updated.
                StopKeepAwakeTimer();
                UpdateRescanScanStaus();
            }
        }
    }
}
