using System.IO;
using LorneLio.Base;

namespace LorneLio.DriverLib.Helper
{
    public static class SysRestore
    {
        /// <summary>
        /// Turns System Restore on for the system drive; true when it is on.
        /// </summary>
        public static bool EnableSystemResoreProtection()
        {
            string drive = Path.GetPathRoot(new DriverHelper().GetDirectoryPath(10));
            int result = NativeMethods.EnableSR(drive);
            GlobalObjects.AppLogger.WriteLogVerbose("EnableSR {0}: {1}", drive, result);
            return result == 0;
        }
    }
}
