/*
 * Downloads one cUpgrade to its LocalSavePath in a loop that repeats failed attempts, then can
 * check the file's MD5. Each attempt can resume from the bytes already on disk by sending an HTTP
 * range request, and it raises DownloadProgress for each chunk read. DownloadRetry fires before
 * each repeat, and DownloadCompleted fires once with the final status.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using LorneLio.Base;
using LorneLio.Utility;

namespace LorneLio.Upgrader
{
    public enum eDownloadStatus
    {
        Success,
        Failed,
        HashMismatch
    }

    /// <summary>
    /// Downloads one file over HTTP, resuming a partial file and retrying a failed attempt.
    /// </summary>
    public class DownloadManager
    {
        public const int MAX_RETRIES = 3;

        /// <summary>Bytes received so far and the total (-1 when the server gives none).</summary>
        public event Action<long, long> DownloadProgress;

        public event Action<eDownloadStatus> DownloadCompleted;

        /// <summary>The number of the retry that is about to start.</summary>
        public event Action<int> DownloadRetry;

        public eDownloadStatus DownloadResumableFileWithRetry(cUpgrade upgrade, bool bResume, bool bRetry, bool bCheckHash)
        {
            eDownloadStatus status = eDownloadStatus.Failed;
            // With bRetry the loop makes at most 1 + MAX_RETRIES attempts: after attempts 0 to 3
            // fail, attempt 4 exceeds 3 and breaks. Without bRetry it makes one attempt.
            for (int attempt = 0; status != eDownloadStatus.Success; attempt++)
            {
                if (attempt > 0)
                {
                    if (!bRetry || attempt > MAX_RETRIES)
                    {
                        break;
                    }
                    DownloadRetry?.Invoke(attempt);
                    // Waits one second on the calling thread before trying again.
                    Thread.Sleep(1000);
                }
                try
                {
                    DownloadResumableFile(upgrade, bResume);
                    status = eDownloadStatus.Success;
                }
                catch (Exception ex) when (ex is WebException || ex is IOException)
                {
                    // Only web and IO errors are retried; any other exception leaves the method
                    // without raising DownloadCompleted.
                    GlobalObjects.AppLogger.LogException("Download of " + upgrade.UpgradeUrl + " failed", ex);
                }
            }

            // The hash is checked only after a successful download and only when one is given; the
            // comparison ignores case, since GetMD5Hash yields lower-case hex.
            if (status == eDownloadStatus.Success && bCheckHash && !string.IsNullOrEmpty(upgrade.Md5Hash)
                && string.Compare(upgrade.LocalSavePath.GetMD5Hash(), upgrade.Md5Hash, true) != 0)
            {
                // A bad file is dropped so that the next attempt does not resume from it.
                File.Delete(upgrade.LocalSavePath);
                status = eDownloadStatus.HashMismatch;
            }
            DownloadCompleted?.Invoke(status);
            return status;
        }

        private void DownloadResumableFile(cUpgrade upgrade, bool bResume)
        {
            long received = bResume && File.Exists(upgrade.LocalSavePath) ? new FileInfo(upgrade.LocalSavePath).Length : 0;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(upgrade.UpgradeUrl);
            if (received > 0)
            {
                // Asks for the bytes from offset received to the end of the file.
                request.AddRange(received);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // A server that ignores the range sends the whole file again.
                if (response.StatusCode != HttpStatusCode.PartialContent)
                {
                    received = 0;
                }
                // Example: 1000 bytes on disk and a 206 reply with ContentLength 4000 give a total
                // of 5000; an unknown length keeps total at -1 and skips the end check below.
                long total = response.ContentLength < 0 ? -1 : received + response.ContentLength;
                using (Stream input = response.GetResponseStream())
                using (FileStream output = new FileStream(upgrade.LocalSavePath, received > 0 ? FileMode.Append : FileMode.Create))
                {
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        received += read;
                        DownloadProgress?.Invoke(received, total);
                    }
                }
                if (total >= 0 && received < total)
                {
                    // Thrown as an IOException so that the retry loop catches it; with bResume the
                    // next attempt appends from the shorter file's length.
                    throw new IOException(string.Format("The download ended after {0} of {1} bytes", received, total));
                }
            }
        }
    }
}
