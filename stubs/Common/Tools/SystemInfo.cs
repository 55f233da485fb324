// Replaces the maker's Common library (Common.Tools.SystemInfo): reads the operating system,
// processor and memory of this machine; "" / 0 / false when a value cannot be read.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Common.Interfaces;
using Microsoft.Win32;

namespace Common.Tools
{
    public class SystemInfo : ISystemInfo
    {
        // The application id of Windows itself, as the licensing API expects it.
        private static readonly Guid WindowsAppId = new Guid("55c92734-d682-4d71-983e-d6ec3f16059f");

        public string OsVersion
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public bool Is64Bit
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        public string CpuName
        {
            get
            {
                return BrowserInfo.ReadValue(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString")
                       ?? Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER")
                       ?? string.Empty;
            }
        }

        public ulong TotalRam
        {
            get
            {
                try
                {
                    return ReadTotalRam();
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        public bool IsGenuineWindows()
        {
            try
            {
                Guid appId = WindowsAppId;
                int state;
                return SLIsGenuineLocal(ref appId, out state, IntPtr.Zero) == 0 && state == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Kept apart so that a missing Microsoft.VisualBasic fails inside TotalRam's try.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ulong ReadTotalRam()
        {
            return new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory;
        }

        [DllImport("slwga.dll")]
        private static extern int SLIsGenuineLocal(ref Guid appId, out int genuineState, IntPtr uiOptions);
    }
}
