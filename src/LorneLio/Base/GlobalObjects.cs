/*
 * Shares one logger, the general settings, the hardware details and a helper across the program,
 * and builds its paths. The data folder is the product name from the assembly's
 * AssemblyProductAttribute, under the common application data folder. Logs, settings and the
 * install temp folders sit under the data folder. dpinst.exe and the font file sit beside the
 * running program. The static fields are set once, in order, when the class is first used.
 */
using System;
using System.IO;
using System.Reflection;
using LorneLio.Settings;

namespace LorneLio.Base
{
    /// <summary>
    /// Objects and paths shared by the whole program. Data lives under one folder in the common
    /// application data, named after the product.
    /// </summary>
    public static class GlobalObjects
    {
        /// <summary>
        /// The log path is fixed when the class first loads; Logger.SetLogPath can point it
        /// elsewhere later.
        /// </summary>
        public static readonly Logger AppLogger = new Logger(Path.Combine(GetLogFolder(), "application.log"));

        /// <summary>
        /// Settings are loaded once, on first use of this class, and every caller shares this one
        /// instance.
        /// </summary>
        public static readonly cGeneralSettings GENERAL_SETTINGS = cGeneralSettings.Load();

        public static readonly cHardwareDetails oHardwareDetails = new cHardwareDetails();

        public static readonly cHelper oHelper = new cHelper();

        public static string GetProductName()
        {
            return typeof(GlobalObjects).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
        }

        public static string GetConsoleApplicationName()
        {
            // For a product named P this gives "PConsole.exe".
            return GetProductName() + "Console.exe";
        }

        public static string GetDataFolder()
        {
            // On a usual Windows install this is the ProgramData folder joined with the product
            // name.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GetProductName());
        }

        public static string GetLogFolder()
        {
            return Path.Combine(GetDataFolder(), "Logs");
        }

        public static string GetSettingsPath()
        {
            return Path.Combine(GetDataFolder(), "settings.xml");
        }

        public static string GetInstallLogPath()
        {
            return Path.Combine(GetLogFolder(), "install.log");
        }

        public static string GetInstallRestoreLogPath()
        {
            return Path.Combine(GetLogFolder(), "restore.log");
        }

        public static string GetInstallTempPath()
        {
            return Path.Combine(GetDataFolder(), "Install");
        }

        public static string GetInstallTempExtractPath()
        {
            return Path.Combine(GetInstallTempPath(), "Extract");
        }

        public static string GetDPInstallationPath()
        {
            // Resolved from the program's base directory, not from the data folder.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpinst.exe");
        }

        /// <summary>
        /// Only bCreateFolder decides whether installPath is created; CreateDirectory does nothing
        /// when the folder is already there.
        /// </summary>
        public static string GetDPDestinationPath(bool bCreateFolder, string installPath)
        {
            if (bCreateFolder)
            {
                Directory.CreateDirectory(installPath);
            }
            return Path.Combine(installPath, "dpinst.exe");
        }

        public static string GetFontFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icons.ttf");
        }
    }
}
