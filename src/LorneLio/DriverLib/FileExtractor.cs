using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace LorneLio.DriverLib
{
    /// <summary>
    /// Unpacks a driver package (a zip, or a self-extracting zip .exe) and tells whether the file
    /// it looks for is in it.
    /// </summary>
    public class FileExtractor
    {
        private readonly string strFileName;
        private readonly string strPackagePath;
        private readonly string strDestination;

        public List<string> Files = new List<string>();

        public List<string> Errors = new List<string>();

        public FileExtractor(string fileName, string packagePath, string destination)
        {
            strFileName = fileName;
            strPackagePath = packagePath;
            strDestination = destination;
        }

        /// <summary>
        /// Unpacks the whole package, calling fileExtracted (when given) with each file written.
        /// </summary>
        public bool Extract(Action<string> fileExtracted)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(strPackagePath))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0))
                    {
                        string target = Path.Combine(strDestination, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                        Files.Add(target);
                        fileExtracted?.Invoke(target);
                    }
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Message);
                return false;
            }
            if (Files.Any(f => string.Equals(Path.GetFileName(f), strFileName, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            Errors.Add(string.Format("{0} is not in {1}", strFileName, strPackagePath));
            return false;
        }

        /// <summary>
        /// Deletes a folder and everything in it, read-only files too; a missing folder is left
        /// alone.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(path, true);
        }
    }
}
