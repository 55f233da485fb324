using System;

namespace VideoDownloader.Model.Errors
{
    public interface IError
    {
        /// <summary>
        /// An enum value with a [LocalizableDescription], shown as the error text.
        /// </summary>
        Enum GetMessageCategory();
    }
}
