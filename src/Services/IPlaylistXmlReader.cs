/*
 * Reads the playlist dictionary and records a playlist id with its output directory.
 */
namespace VideoDownloader.Services
{
    public interface IPlaylistXmlReader
    {
        Common.SerializableDictionary<string, string> GetPlaylistDictionary();

        void AddPlaylistToPlaylistDictionary(string id, string outputDirectory);
    }
}
