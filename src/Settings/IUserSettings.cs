/*
 * Remembers the user's last choices of playlist quality, folders, conversion and action, plus the
 * iTunes check box state for each conversion type.
 */
using System;
using System.Collections.Generic;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Conversion;

namespace VideoDownloader.Settings
{
    public interface IUserSettings
    {
        PlaylistQuality LastSelectedPlaylistQuality { get; set; }

        List<string> LastSelectedFolders { get; }

        ConversionType LastSelectedConversion { get; set; }

        TaskAction LastSelectedAction { get; set; }

        List<MutableTuple<ConversionType, bool>> iTunesCheckBoxStates { get; set; }
    }

    /// <summary>
    /// Handler signature for a settings-saved notification that carries plain EventArgs.
    /// </summary>
    public delegate void SettingsSavedEventHandler(object sender, EventArgs e);
}
