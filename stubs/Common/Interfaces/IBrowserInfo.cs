// Replaces the maker's Common library (Common.Interfaces): what the statistics record reads
// about the browsers and the machine.
namespace Common.Interfaces
{
    public interface IBrowserInfo
    {
        string GetIEVersion();
        string GetFirefoxVersion();
        string GetChromeVersion();
    }

    public interface ISystemInfo
    {
        string OsVersion { get; }
        bool Is64Bit { get; }
        string CpuName { get; }
        /// <summary>Physical memory in bytes, 0 when unknown.</summary>
        ulong TotalRam { get; }
        bool IsGenuineWindows();
    }
}
