using System;
using System.ComponentModel;

namespace VideoDownloader.Model
{
    /// <summary>
    /// Description of an enum field taken from the program's string resources; a key the
    /// resources do not hold is shown as it is.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;

        public LocalizableDescriptionAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get { return DravotoVideoDownloader.ResourceManager.GetString(_resourceKey, DravotoVideoDownloader.Culture) ?? _resourceKey; }
        }
    }
}
