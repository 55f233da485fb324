/*
 * Maps playlist ids to output folders in memory and in an XML file; GetPlaylistDictionary hands
 * out the live map, so edits made through it reach the file only at the next Add.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Common;
using VideoDownloader.Settings;

namespace VideoDownloader.Services
{
    /// <summary>
    /// Keeps the output folder last used for each playlist id in playlists.xml of the program's
    /// folder: read once when created, written again on every Add.
    /// </summary>
    public class PlaylistXmlReader : IPlaylistXmlReader
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(List<PlaylistFolder>));
        private readonly string _path = Path.Combine(UserSettings.DefaultFVDPath, "playlists.xml");
        private readonly SerializableDictionary<string, string> _playlists;

        public PlaylistXmlReader()
        {
            var entries = new List<PlaylistFolder>();
            if (File.Exists(_path))
            {
                using (var stream = File.OpenRead(_path))
                {
                    // A malformed file makes the constructor throw, since nothing here catches it.
                    entries = (List<PlaylistFolder>)_serializer.Deserialize(stream);
                }
            }
            // ToDictionary throws on a repeated Id, so the file must hold each id once; Add keeps
            // this, because it writes from the dictionary.
            _playlists = new SerializableDictionary<string, string>(entries.ToDictionary(entry => entry.Id, entry => entry.Folder));
        }

        public SerializableDictionary<string, string> GetPlaylistDictionary()
        {
            return _playlists;
        }

        public void AddPlaylistToPlaylistDictionary(string id, string outputDirectory)
        {
            // The indexer replaces the folder of an id that is already present instead of
            // throwing.
            _playlists[id] = outputDirectory;
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            // File.Create truncates, so the file always holds exactly the current map.
            using (var stream = File.Create(_path))
            {
                _serializer.Serialize(stream, _playlists.Select(pair => new PlaylistFolder { Id = pair.Key, Folder = pair.Value }).ToList());
            }
        }
    }

    /// <summary>
    /// One entry of playlists.xml (public for XmlSerializer).
    /// </summary>
    public class PlaylistFolder
    {
        public string Id { get; set; }

        public string Folder { get; set; }
    }
}
