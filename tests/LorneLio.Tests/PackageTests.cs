/*
 * Checks that a download retries after a server error and resumes from the bytes already on disk,
 * and that unpacking fails when the package lacks the file asked for. Both tests create
 * TestMachine.Root first, since they do not call Reset.
 */
using System;
using System.IO;
using System.Linq;
using LorneLio.DriverLib;
using LorneLio.Upgrader;
using Xunit;

namespace LorneLio.Tests
{
    /// <summary>
    /// The download and the unpacking that a driver update rests on.
    /// </summary>
    public class PackageTests
    {
        [Fact]
        public void DownloadRetriesAFailedAttemptAndResumesThePartialFile()
        {
            byte[] data = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
            string path = Path.Combine(TestMachine.Root, "partial.zip");
            Directory.CreateDirectory(TestMachine.Root);
            File.WriteAllBytes(path, data.Take(1000).ToArray());
            // FailFirst = 1 makes the server answer the first request with 500, so exactly one
            // retry is needed.
            using (DownloadServer server = new DownloadServer { FailFirst = 1 })
            {
                server.Files["/partial.zip"] = data;
                DownloadManager manager = new DownloadManager();
                int retries = 0;
                long lastReceived = 0;
                manager.DownloadRetry += attempt => retries++;
                manager.DownloadProgress += (received, total) => lastReceived = received;
                cUpgrade upgrade = new cUpgrade
                {
                    LocalSavePath = path,
                    UpgradeUrl = server.BaseUrl + "/partial.zip",
                    Md5Hash = TestMachine.Md5(data)
                };

                Assert.Equal(eDownloadStatus.Success, manager.DownloadResumableFileWithRetry(upgrade, true, true, true));

                Assert.Equal(1, retries);
                // Both attempts ask for bytes=1000-, so the resume point is the 1000 bytes on
                // disk, and the failed attempt does not move it.
                Assert.Equal(new[] { "/partial.zip bytes=1000-", "/partial.zip bytes=1000-" }, server.Requests);
                // The last progress report counts the whole file, 200000 bytes, not only the
                // 199000 fetched.
                Assert.Equal(data.Length, lastReceived);
                Assert.Equal(data, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void ExtractingAPackageWithoutTheNamedFileFails()
        {
            string package = Path.Combine(TestMachine.Root, "other.zip");
            string destination = Path.Combine(TestMachine.Root, "other");
            Directory.CreateDirectory(TestMachine.Root);
            File.WriteAllBytes(package, TestMachine.DriverPackage("other", @"PCI\VEN_1", true));
            FileExtractor extractor = new FileExtractor("wanted.inf", package, destination);

            Assert.False(extractor.Extract(null));

            // All three entries of the package are still listed; the single error names
            // wanted.inf.
            Assert.Equal(3, extractor.Files.Count);
            Assert.Contains("wanted.inf", Assert.Single(extractor.Errors));
            FileExtractor.DeleteDirectory(destination);
        }
    }
}
