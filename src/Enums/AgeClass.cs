/*
 * Groups items by how long ago they happened; each named bucket is tied to a localized description
 * key.
 */
using VideoDownloader.Model;

namespace VideoDownloader.Enums
{
    public enum AgeClass
    {
        [LocalizableDescription("AgeClassToday")]
        Today,
        [LocalizableDescription("AgeClassYesterday")]
        Yesterday,
        [LocalizableDescription("AgeClassThisWeek")]
        ThisWeek,
        [LocalizableDescription("AgeClassThisMonth")]
        ThisMonth,
        [LocalizableDescription("AgeClassBeforeThisMonth")]
        BeforeThisMonth,
        /// <summary>
        /// Unknown has no localized description.
        /// </summary>
        Unknown
    }
}
