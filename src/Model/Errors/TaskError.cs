/*
 * Wraps any enum value as an IError, so its description becomes the error text.
 */
using System;

namespace VideoDownloader.Model.Errors
{
    public class TaskError : IError
    {
        private readonly Enum _category;

        /// <param name="category">A TaskErrorCategory or a TaskErrorDescription value.</param>
        public TaskError(Enum category)
        {
            _category = category;
        }

        /// <summary>
        /// Returns the exact value given to the constructor, without checking it.
        /// </summary>
        public Enum GetMessageCategory()
        {
            return _category;
        }
    }
}
