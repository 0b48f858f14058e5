using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using LorneLio.Base;
using LorneLio.DriverLib.Helper;

namespace LorneLio.DriverLib
{
    /// <summary>
    /// The steps of an update run that touch the system: backup, restore point, DPInst, INF
    /// install, device status, history.
    /// </summary>
    public partial class DriverClassLibrary
    {
        private const string CLASS_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\";

        private static string GetBackupFolder()
        {
            return Path.Combine(GlobalObjects.GetDataFolder(), "Backup");
        }

        /// <summary>
        /// Keeps the machine awake while a run goes on.
        /// </summary>
        public void StartKeepAwakeTimer()
        {
            StopKeepAwakeTimer();
            keepAwakeTimer = new Timer(state => NativeMethods.SetThreadExecutionState(NativeMethods.ES_SYSTEM_REQUIRED), null, 0, 30000);
        }

        public void StopKeepAwakeTimer()
        {
            if (keepAwakeTimer != null)
            {
                keepAwakeTimer.Dispose();
                keepAwakeTimer = null;
            }
        }

        /// <summary>
        /// Copies over any file at the destination, creating its folder, and leaves the copy
        /// writable.
        /// </summary>
        public void CopyFileWithPermission(string from, string to)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            if (File.Exists(to))
            {
                File.SetAttributes(to, FileAttributes.Normal);
            }
            File.Copy(from, to, true);
            File.SetAttributes(to, FileAttributes.Normal);
        }

        /// <summary>
        /// Points the driver Urls on the Amazon download host at the download base URL of the
        /// settings, when one is set.
        /// </summary>
        public void UpdateAmazonDriverUrls()
        {
            string baseUrl = GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadBase;
            if (string.IsNullOrEmpty(baseUrl))
            {
                return;
            }
            foreach (DriverInfo driver in DriverList)
            {
                Uri uri;
                if (Uri.TryCreate(driver.Url, UriKind.Absolute, out uri) && uri.Host.EndsWith("amazonaws.com", StringComparison.OrdinalIgnoreCase))
                {
                    driver.Url = baseUrl.TrimEnd('/') + uri.PathAndQuery;
                }
            }
        }

        /// <summary>
        /// Copies each device's installed INF (InfPath under its class key) from the Windows INF
        /// folder to a dated backup folder.
        /// </summary>
        public void BackupSelectedDrivers(ref BackgroundWorker worker, List<DriverInfo> drivers, bool bAddToHistory)
        {
            string strBackupPath = Path.Combine(GetBackupFolder(), DateTime.Now.ToString("yyyyMMddHHmmss"));
            foreach (DriverInfo driver in drivers.Where(d => !string.IsNullOrEmpty(d.DriverKey)))
            {
                if (worker != null && worker.CancellationPending)
                {
                    break;
                }
                string infName = Registry.GetValue(CLASS_KEY + driver.DriverKey, "InfPath", null) as string;
                string infPath = string.IsNullOrEmpty(infName) ? null : Path.Combine(driverHelper.GetDirectoryPath(17), infName);
                if (infPath == null || !File.Exists(infPath))
                {
                    GlobalObjects.AppLogger.WriteLogVerbose("No installed INF to back up for {0}", driver.DriverName);
                    continue;
                }
                CopyFileWithPermission(infPath, Path.Combine(strBackupPath, driver.DriverId.ToString(), infName));
                if (bAddToHistory)
                {
                    AddInformationToHistory(driver, OPERATION_TYPE.BACKUP);
                }
            }
        }

        public bool CreateSystemRestorePoint()
        {
            NativeMethods.RESTOREPOINTINFO info = new NativeMethods.RESTOREPOINTINFO
            {
                dwEventType = NativeMethods.BEGIN_SYSTEM_CHANGE,
                dwRestorePtType = NativeMethods.DEVICE_DRIVER_INSTALL,
                szDescription = GlobalObjects.GetProductName() + " driver update"
            };
            NativeMethods.STATEMGRSTATUS status;
            if (!NativeMethods.SRSetRestorePointW(ref info, out status))
            {
                GlobalObjects.AppLogger.WriteLogVerbose("SRSetRestorePointW failed: {0}", status.nStatus);
                return false;
            }
            info.dwEventType = NativeMethods.END_SYSTEM_CHANGE;
            info.llSequenceNumber = status.llSequenceNumber;
            return NativeMethods.SRSetRestorePointW(ref info, out status);
        }

        /// <summary>
        /// Asks Windows to enumerate the devices again, from the root of the device tree.
        /// </summary>
        public void ScanForHardwareChanges()
        {
            uint devInst;
            uint result = NativeMethods.CM_Locate_DevNodeW(out devInst, null, 0);
            if (result == NativeMethods.CR_SUCCESS)
            {
                result = NativeMethods.CM_Reenumerate_DevNode(devInst, 0);
            }
            GlobalObjects.AppLogger.WriteLogVerbose("ScanForHardwareChanges: {0}", result);
        }

        /// <summary>
        /// Writes dpinst.xml beside dpinst.exe: a quiet install, without the wizard, of the
        /// packages in the driver's extract folder.
        /// </summary>
        public void CreateDpInstXMlFile(string name, string installPath, bool bLegacyMode)
        {
            new XElement("dpInst",
                new XElement("quietInstall"),
                new XElement("suppressWizard"),
                new XElement("suppressEulaPage"),
                bLegacyMode ? new XElement("legacyMode") : null,
                new XElement("search", new XElement("subDirectory", Path.GetFileName(GlobalObjects.GetInstallTempExtractPath()) + @"\" + name)))
                .Save(Path.Combine(installPath, "dpinst.xml"));
        }

        /// <summary>
        /// The name without the characters that a folder name cannot hold; the id when nothing is
        /// left.
        /// </summary>
        public static string RemoveSpecialChar(string name, string id)
        {
            string strName = new string((name ?? string.Empty).Where(c => !char.IsControl(c) && "\\/:*?\"<>|".IndexOf(c) < 0).ToArray()).Trim();
            return strName.Length > 0 ? strName : id;
        }

        /// <summary>
        /// Runs DPInst and returns its exit code as eight hex digits, 0xWWXXYYZZ: WW flags, XX
        /// packages that failed, YY packages only staged, ZZ packages installed.
        /// </summary>
        public string ExecuteDpInst(string dpinstPath, bool bForce)
        {
            ProcessStartInfo psi = new ProcessStartInfo(dpinstPath, bForce ? "/f" : string.Empty)
            {
                WorkingDirectory = Path.GetDirectoryName(dpinstPath),
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(psi))
            {
                process.WaitForExit();
                return process.ExitCode.ToString("X8");
            }
        }

        /// <summary>
        /// Installs the INF for the device with this hardware id: 1 on success, 0 on failure.
        /// </summary>
        public int InstallDriver(IntPtr hwndParent, string infPath, string hardwareId, ref bool bRestart, bool bForce, bool bTrusted)
        {
            uint flags = (bForce ? NativeMethods.INSTALLFLAG_FORCE : 0) | (bTrusted ? NativeMethods.INSTALLFLAG_NONINTERACTIVE : 0);
            bool bRebootRequired;
            if (NativeMethods.UpdateDriverForPlugAndPlayDevicesW(hwndParent, hardwareId, infPath, flags, out bRebootRequired))
            {
                bRestart = bRebootRequired;
                return 1;
            }
            GlobalObjects.AppLogger.WriteLogVerbose("UpdateDriverForPlugAndPlayDevices {0} {1} failed: 0x{2:X8}", infPath, hardwareId, Marshal.GetLastWin32Error());
            return 0;
        }

        public void AddInformationToHistory(DriverInfo driver, OPERATION_TYPE operation)
        {
            Directory.CreateDirectory(GlobalObjects.GetDataFolder());
            File.AppendAllText(Path.Combine(GlobalObjects.GetDataFolder(), "history.log"), string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), operation, driver.DriverId, driver.DriverName, driver.AvailableHardwareId, driver.Md5) + Environment.NewLine);
        }

        /// <summary>
        /// True when the device reports a problem after the install; its backed-up driver is then
        /// installed again.
        /// </summary>
        public bool CheckStatusRestoreDriver(DriverUpdate update)
        {
            uint devInst, status, problem;
            if (string.IsNullOrEmpty(update.DriverInfo.DeviceInstanceId)
                || NativeMethods.CM_Locate_DevNodeW(out devInst, update.DriverInfo.DeviceInstanceId, 0) != NativeMethods.CR_SUCCESS
                || NativeMethods.CM_Get_DevNode_Status(out status, out problem, devInst, 0) != NativeMethods.CR_SUCCESS
                || (status & NativeMethods.DN_HAS_PROBLEM) == 0)
            {
                return false;
            }
            GlobalObjects.AppLogger.WriteLogVerbose("Device {0} reports problem {1}", update.DriverInfo.DeviceInstanceId, problem);
            string strBackupFolder = GetBackupFolder();
            string strBackupInf = Directory.Exists(strBackupFolder) ? Directory.GetDirectories(strBackupFolder).OrderByDescending(d => d)
                .Select(d => Path.Combine(d, update.DriverInfo.DriverId.ToString())).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*.inf")).FirstOrDefault() : null;
            bool bRestart = false;
            if (strBackupInf != null && InstallDriver(IntPtr.Zero, strBackupInf, update.DriverInfo.AvailableHardwareId, ref bRestart, true, true) == 1)
            {
                AddInformationToHistory(update.DriverInfo, OPERATION_TYPE.RESTORE);
            }
            return true;
        }

        /// <summary>
        /// Deletes the driver's downloaded package and its folder.
        /// </summary>
        public void CleanupInstalledDriver(DriverUpdate update)
        {
            FileExtractor.DeleteDirectory(update.InstallerPath);
        }
    }
}
