/*
 * Asks Windows whether a catalog file's signature is trusted by passing its path to WinVerifyTrust
 * with no UI. It also maps the INF DIRIDs 10 and 17 to folders under the windir environment
 * variable.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using LorneLio.Base;

namespace LorneLio.DriverLib.Helper
{
    public class DriverHelper
    {
        /// <summary>
        /// Whether Windows trusts the signature of the catalog file.
        /// </summary>
        public bool bIsCatFileTrusted(string catPath)
        {
            // WINTRUST_DATA holds only a pointer to the file info, so the struct is copied into
            // unmanaged memory that stays allocated until the call returns.
            NativeMethods.WINTRUST_FILE_INFO fileInfo = new NativeMethods.WINTRUST_FILE_INFO { pcwszFilePath = catPath };
            fileInfo.cbStruct = (uint)Marshal.SizeOf(fileInfo);
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(fileInfo));
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                NativeMethods.WINTRUST_DATA data = new NativeMethods.WINTRUST_DATA
                {
                    dwUIChoice = NativeMethods.WTD_UI_NONE,
                    dwUnionChoice = NativeMethods.WTD_CHOICE_FILE,
                    pFile = pFile
                };
                data.cbStruct = (uint)Marshal.SizeOf(data);
                int result = NativeMethods.WinVerifyTrust(IntPtr.Zero, NativeMethods.WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data);
                GlobalObjects.AppLogger.WriteLogVerbose("WinVerifyTrust {0}: 0x{1:X8}", catPath, result);
                // Zero means the signature verified; any other code, an error included, counts as
                // untrusted.
                return result == 0;
            }
            finally
            {
                // Frees the unmanaged copy of the path string that StructureToPtr made, before the
                // block itself is released.
                Marshal.DestroyStructure(pFile, typeof(NativeMethods.WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
            }
        }

        /// <summary>
        /// The folder of an INF DIRID: 10 the Windows folder, 17 its INF folder.
        /// </summary>
        public string GetDirectoryPath(int dirId)
        {
            string windir = Environment.GetEnvironmentVariable("windir");
            switch (dirId)
            {
                case 10:
                    return windir;
                case 17:
                    return Path.Combine(windir, "INF");
                default:
                    // Any other DIRID throws instead of returning a folder.
                    throw new ArgumentOutOfRangeException("dirId", dirId, "Unknown DIRID");
            }
        }
    }
}
