/*
 * Declares the P/Invoke signatures, flag values and structures that the driver library passes to
 * kernel32, srclient, wintrust, newdev and cfgmgr32. The marshaler copies struct fields in
 * declaration order, so each struct's field order and packing must match its native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace LorneLio.DriverLib.Helper
{
    /// <summary>
    /// The Windows calls that the driver library makes.
    /// </summary>
    internal static class NativeMethods
    {
        public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        public const int BEGIN_SYSTEM_CHANGE = 100;
        public const int END_SYSTEM_CHANGE = 101;
        public const int DEVICE_DRIVER_INSTALL = 10;
        /// <summary>
        /// Install flags are bits and are combined with a bitwise OR when passed as InstallFlags.
        /// </summary>
        public const uint INSTALLFLAG_FORCE = 0x00000001;
        public const uint INSTALLFLAG_NONINTERACTIVE = 0x00000004;
        public const uint CR_SUCCESS = 0;
        /// <summary>
        /// A bit in the status word that CM_Get_DevNode_Status writes to pulStatus, tested with a
        /// bitwise AND.
        /// </summary>
        public const uint DN_HAS_PROBLEM = 0x00000400;
        public const uint WTD_UI_NONE = 2;
        public const uint WTD_CHOICE_FILE = 1;
        public static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Pack = 1 removes padding, so llSequenceNumber follows the two ints directly and
        /// szDescription is an inline buffer of 256 UTF-16 characters; a longer description is cut
        /// to fit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct RESTOREPOINTINFO
        {
            public int dwEventType;
            public int dwRestorePtType;
            public long llSequenceNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDescription;
        }

        /// <summary>
        /// Also packed: 12 bytes, with the long placed right after the int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct STATEMGRSTATUS
        {
            public int nStatus;
            public long llSequenceNumber;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WINTRUST_FILE_INFO
        {
            /// <summary>
            /// The caller sets cbStruct to the marshaled size; the path goes out as a pointer to a
            /// Unicode string, and hFile and pgKnownSubject stay zero.
            /// </summary>
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINTRUST_DATA
        {
            /// <summary>
            /// Fields left unset stay zero; cbStruct must be set to the marshaled size before the
            /// call.
            /// </summary>
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("kernel32.dll")]
        public static extern uint SetThreadExecutionState(uint esFlags);

        [DllImport("srclient.dll", CharSet = CharSet.Unicode)]
        public static extern int EnableSR(string drive);

        [DllImport("srclient.dll", CharSet = CharSet.Unicode)]
        public static extern bool SRSetRestorePointW(ref RESTOREPOINTINFO pRestorePtSpec, out STATEMGRSTATUS pSMgrStatus);

        /// <summary>
        /// LPStruct passes the Guid by pointer, which is how the native GUID* parameter takes it.
        /// </summary>
        [DllImport("wintrust.dll")]
        public static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// SetLastError lets a failed call's error code be read afterwards with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("newdev.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool UpdateDriverForPlugAndPlayDevicesW(IntPtr hwndParent, string HardwareId, string FullInfPath, uint InstallFlags, out bool bRebootRequired);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        public static extern uint CM_Locate_DevNodeW(out uint pdnDevInst, string pDeviceID, uint ulFlags);

        [DllImport("cfgmgr32.dll")]
        public static extern uint CM_Reenumerate_DevNode(uint dnDevInst, uint ulFlags);

        [DllImport("cfgmgr32.dll")]
        public static extern uint CM_Get_DevNode_Status(out uint pulStatus, out uint pulProblemNumber, uint dnDevInst, uint ulFlags);
    }
}
