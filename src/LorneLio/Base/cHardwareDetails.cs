/*
 * Field initializers read the machine name, the OS version, the processor name and the memory
 * whenever an instance is created.
 */
using System;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;

namespace LorneLio.Base
{
    /// <summary>
    /// The machine's name, system, processor and memory, read once.
    /// </summary>
    public class cHardwareDetails
    {
        public string ComputerName = Environment.MachineName;

        public string OS = Environment.OSVersion.VersionString;

        public cProcessorDetails processorDetails = new cProcessorDetails();

        /// <summary>
        /// Bytes become whole MiB; 17179869184 bytes gives 16384.
        /// </summary>
        public ulong PhysicalMemory = new ComputerInfo().TotalPhysicalMemory / (1024 * 1024);
    }

    public class cProcessorDetails
    {
        /// <summary>
        /// Registry.GetValue returns null for a missing key or value, and the environment variable
        /// is used then.
        /// </summary>
        public string ProcessorName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString", null) as string
            ?? Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
    }
}
