/*
 * Results of a free space check on the output and temp paths.
 */
namespace VideoDownloader.Enums
{
    public enum FreeSpaceCheckingResult
    {
        EnoughFreeSpace,
        NoFreeSpaceOnOutputPath,
        NoFreeSpaceOnTempPath
    }
}
