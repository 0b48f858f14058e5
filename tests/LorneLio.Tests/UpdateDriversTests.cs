/*
 * Runs DriverClassLibrary.UpdateDrivers end to end and checks what it reports and what it leaves
 * on the machine. Each test registers drivers with AddDriver, which puts the package on the
 * DownloadServer, writes the installed INF and its registry value and adds the DriverInfo to the
 * library's list. Run then updates the given ids, and every progress UserState goes into records.
 * The Stages and Result properties and History read those records and files back. The constructor
 * resets TestMachine and points the download base URL at the server, so each test starts from the
 * same state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using LorneLio.Base;
using LorneLio.DriverLib;
using LorneLio.Settings;
using Microsoft.Win32;
using Xunit;

namespace LorneLio.Tests
{
    /// <summary>
    /// DriverClassLibrary.UpdateDrivers as the program runs it, through the stand-ins: the
    /// download server, DPInst and the Windows driver APIs.
    /// </summary>
    public class UpdateDriversTests : IDisposable
    {
        /// <summary>
        /// AddDriver appends the driver id to this key, so id 1 gives a key ending in 0001. The
        /// same suffix goes into DriverInfo.DriverKey, so the registry value and the driver point
        /// at one key.
        /// </summary>
        private const string ClassKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4d36e972-e325-11ce-bfc1-08002be10318}\000";
        private readonly DownloadServer server = new DownloadServer();
        private readonly DriverClassLibrary library = new DriverClassLibrary();
        private readonly List<object> records = new List<object>();
        /// <summary>
        /// Answer given when the untrusted-driver prompt arrives; a test sets it to false before
        /// Run to decline.
        /// </summary>
        private bool answerUntrusted = true;

        public UpdateDriversTests()
        {
            TestMachine.Reset();
            GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadBase = server.BaseUrl;
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private static string HardwareId(int id)
        {
            // Id 3 gives PCI\VEN_8086&DEV_1003. This one string ties together the INF model line,
            // the device instance id and the available hardware id.
            return @"PCI\VEN_8086&DEV_100" + id;
        }

        /// <summary>A driver in the list, its package on the server and its installed INF.</summary>
        private DriverInfo AddDriver(int id, string name, bool signed, string packageHardwareId = null)
        {
            // By default the package carries the device's own hardware id. A test can pass a
            // different one to get a package that does not match the device.
            byte[] package = TestMachine.DriverPackage(name, packageHardwareId ?? HardwareId(id), signed);
            server.Files["/packages/" + name + ".zip"] = package;
            // InfPath in the class key, plus an oemN.inf with a model line for the same hardware
            // id, make the current driver look installed.
            Registry.SetValue(ClassKey + id, "InfPath", "oem" + id + ".inf");
            File.WriteAllText(Path.Combine(TestMachine.Windows, "INF", "oem" + id + ".inf"), "[Version]\r\n[Models]\r\n%Device%=Install," + HardwareId(id) + "\r\n");
            DriverInfo driver = new DriverInfo
            {
                DriverId = id,
                DriverName = name + " driver",
                DeviceInstanceId = HardwareId(id) + @"\3&11583659&0&C8",
                DriverKey = @"{4d36e972-e325-11ce-bfc1-08002be10318}\000" + id,
                Url = "https://drivers.s3.amazonaws.com/packages/" + name + ".zip",
                Md5 = TestMachine.Md5(package),
                AvailableInf = name + ".inf",
                AvailableCatFile = name + ".cat",
                AvailableHardwareId = HardwareId(id),
                IsNeedUpdate = true
            };
            library.DriverList.Add(driver);
            return driver;
        }

        private bool Run(params int[] ids)
        {
            // ReportProgress throws unless WorkerReportsProgress is true.
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.ProgressChanged += (sender, e) =>
            {
                // Every UserState is kept, whatever its type, so progress, the prompt and the
                // result can be filtered apart later.
                records.Add(e.UserState);
                if (e.UserState is UntrustedDriversPrompt)
                {
                    // The answer is set and then marked confirmed, and UpdateDrivers reads both
                    // after it raises the prompt.
                    library.InstallUntrustedDrivers = answerUntrusted;
                    library.InstallUntrustedConfirmed = true;
                }
            };
            // The return is false in the hash and cancel tests and true in the others, including
            // the one whose install fails, so it does not mean every driver was installed.
            return library.UpdateDrivers(IntPtr.Zero, ids.ToList(), ref worker);
        }

        private List<INSTALL_STAGES> Stages
        {
            // Order and repeats are kept, since each driver of a run reports its own stages.
            get { return records.OfType<DriverUpdateProgress>().Select(p => p.Stage).ToList(); }
        }

        private DriverUpdateResult Result
        {
            // Single throws unless the run reported exactly one result.
            get { return records.OfType<DriverUpdateResult>().Single(); }
        }

        private static string[] History()
        {
            // Lines are tab-separated. The tests drop the first field and keep the next two, so a
            // line such as x\tBACKUP\t1\t… becomes BACKUP\t1.
            return File.ReadAllLines(Path.Combine(GlobalObjects.GetDataFolder(), "history.log"));
        }

        [Fact]
        public void InstallsTrustedDriverThroughDpInstAndAgreedUntrustedDriverFromItsInf()
        {
            DriverInfo trusted = AddDriver(1, "trusted", true);
            DriverInfo untrusted = AddDriver(2, "untrusted", false);

            Assert.True(Run(1, 2));

            INSTALL_STAGES[] order =
            {
                INSTALL_STAGES.CONNECT_TO_SERVER, INSTALL_STAGES.DOWNLOADING, INSTALL_STAGES.DOWNLOAD_COMPLETED,
                INSTALL_STAGES.BACKUP_STARTED, INSTALL_STAGES.BACKUP_FINISHED,
                INSTALL_STAGES.CREATING_SYSTEM_RESTORE_POINT, INSTALL_STAGES.CREATED_SYSTEM_RESTORE_POINT,
                INSTALL_STAGES.INTEGRITY_CHECK_STARTED, INSTALL_STAGES.INTEGRITY_CHECK_FINISHED,
                INSTALL_STAGES.INSTALLING, INSTALL_STAGES.INSTALL_SUCCESS, INSTALL_STAGES.CLEANING, INSTALL_STAGES.FINISHED
            };
            // Distinct keeps the first occurrence of each stage, so this checks the order in which
            // stages first appear across both drivers.
            Assert.Equal(order.ToList(), Stages.Distinct().ToList());
            Assert.True(trusted.bTrustedPublisher);
            Assert.False(untrusted.bTrustedPublisher);
            UntrustedDriversPrompt prompt = records.OfType<UntrustedDriversPrompt>().Single();
            // One prompt for the whole run, counting one trusted and one untrusted driver.
            Assert.Equal(new[] { 1, 1 }, new[] { prompt.TrustedCount, prompt.UntrustedCount });
            Assert.Equal(new[] { 1, 2 }, Result.InstalledDriverIds);
            Assert.All(library.DriverList, d => Assert.True(d.IsInstalled && !d.IsNeedUpdate));

            // DPInst installed the trusted package and its setup log became the restore log.
            Assert.Contains("DPInst installed", File.ReadAllText(GlobalObjects.GetInstallRestoreLogPath(), Encoding.Unicode));
            // Both backups are logged before either install, and each pair is in id order.
            Assert.Equal(new[] { "BACKUP\t1", "BACKUP\t2", "INSTALL\t1", "INSTALL\t2" }, History().Select(l => string.Join("\t", l.Split('\t').Skip(1).Take(2))));
            using (FileStream fs = File.OpenRead(Path.Combine(GlobalObjects.GetDataFolder(), "driverlist.xml")))
            {
                List<DriverInfo> saved = (List<DriverInfo>)new XmlSerializer(typeof(List<DriverInfo>)).Deserialize(fs);
                Assert.All(saved, d => Assert.True(d.IsInstalled));
            }
            // The scan status is saved with the settings: the update's date, nothing left outdated.
            ScanStatus status = cGeneralSettings.Load().GetLastScanStaus();
            Assert.NotEqual(DateTime.MinValue, status.UpdateDate);
            Assert.Equal(0, status.OutdatedDriversCount);
        }

        [Fact]
        public void PackageWithWrongMd5IsNotInstalled()
        {
            DriverInfo driver = AddDriver(1, "trusted", true);
            driver.Md5 = new string('0', 32);

            // The download's hash differs from the recorded Md5, so the package is rejected before
            // any install stage.
            Assert.False(Run(1));

            Assert.Contains(INSTALL_STAGES.DOWNLOAD_FAILED, Stages);
            Assert.DoesNotContain(INSTALL_STAGES.INSTALLING, Stages);
            Assert.False(driver.IsInstalled);
            Assert.Equal(0, Result.InstalledCount);
        }

        [Fact]
        public void StopInstallCancelsTheRun()
        {
            AddDriver(1, "trusted", true);
            library.StopInstall = true;

            Assert.False(Run(1));

            Assert.True(Result.Cancelled);
            // The stop flag was set before the run, so no request reached the server.
            Assert.Empty(server.Requests);
            Assert.Contains(StringLoader.GetString("STR_CANCELLED_BY_USER"), File.ReadAllText(GlobalObjects.GetInstallRestoreLogPath(), Encoding.Unicode));
        }

        [Fact]
        public void DeclinedUntrustedDriverIsSkipped()
        {
            answerUntrusted = false;
            DriverInfo trusted = AddDriver(1, "trusted", true);
            DriverInfo untrusted = AddDriver(2, "untrusted", false);
            DriverInfo secondUntrusted = AddDriver(3, "other", false);

            Assert.True(Run(1, 2, 3));

            Assert.True(trusted.IsInstalled);
            // The one answer holds for every untrusted driver of the run.
            Assert.Single(records.OfType<UntrustedDriversPrompt>());
            // Declined drivers keep IsNeedUpdate, which is why the saved outdated count below is
            // 2.
            Assert.All(new[] { untrusted, secondUntrusted }, d => Assert.True(!d.IsInstalled && d.IsNeedUpdate));
            Assert.Equal(new[] { 1 }, Result.InstalledDriverIds);
            Assert.Equal(1, Stages.Count(s => s == INSTALL_STAGES.INSTALL_SUCCESS));
            Assert.Equal(2, cGeneralSettings.Load().GetLastScanStaus().OutdatedDriversCount);
        }

        [Fact]
        public void SetupLogIsPutBackAfterEachDpInstRun()
        {
            string setupLog = Path.Combine(TestMachine.Windows, "SETUPAPI.LOG");
            File.WriteAllText(setupLog, "machine's own setup log", Encoding.Unicode);
            AddDriver(1, "trusted", true);
            AddDriver(2, "second", true);

            Assert.True(Run(1, 2));

            // The machine's own log is restored after both DPInst runs, and no SETUPAPITEMP.LOG is
            // left behind.
            Assert.Equal("machine's own setup log", File.ReadAllText(setupLog, Encoding.Unicode));
            Assert.False(File.Exists(Path.Combine(TestMachine.Windows, "SETUPAPITEMP.LOG")));
            Assert.Contains("DPInst installed", File.ReadAllText(GlobalObjects.GetInstallRestoreLogPath(), Encoding.Unicode));
        }

        [Fact]
        public void PackageAlreadyDownloadedIsNotDownloadedAgain()
        {
            DriverInfo driver = AddDriver(1, "trusted", true);
            string folder = Path.Combine(GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadFolder, "trusted");
            Directory.CreateDirectory(folder);
            // The same bytes are placed where a download would go, at the download folder, then
            // name, then name.zip. The hash matches, so the file is used as it is.
            File.WriteAllBytes(Path.Combine(folder, "trusted.zip"), server.Files["/packages/trusted.zip"]);

            Assert.True(Run(1));

            Assert.Empty(server.Requests);
            Assert.Contains(INSTALL_STAGES.ALREADY_DOWNLOADED, Stages);
            Assert.True(driver.IsInstalled);
            // Every driver of the run was trusted, so the installed package is cleaned up.
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void DeviceWithAProblemAfterAFailedInstallGetsItsBackupAndTheUpdateIsExcluded()
        {
            string setupLog = Path.Combine(TestMachine.Windows, "SETUPAPI.LOG");
            File.WriteAllText(setupLog, "machine's own setup log", Encoding.Unicode);
            // The package is built for a different hardware id than the device, so its install
            // fails.
            DriverInfo driver = AddDriver(1, "untrusted", false, @"PCI\VEN_10EC&DEV_8168");

            Assert.True(Run(1));

            Assert.Contains(INSTALL_STAGES.INSTALL_FAILURE, Stages);
            Assert.False(driver.IsInstalled);
            // ExcludedMd5 takes the package's hash, which excludes this update.
            Assert.Equal(driver.Md5, driver.ExcludedMd5);
            // The backup made before the install is restored for driver 1.
            Assert.Contains("RESTORE\t1", History().Select(l => string.Join("\t", l.Split('\t').Skip(1).Take(2))));
            // No DPInst run, so the setup log stays where it was.
            Assert.True(File.Exists(setupLog));
        }
    }
}
