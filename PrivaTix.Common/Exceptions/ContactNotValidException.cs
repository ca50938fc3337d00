/*
 * Defines an exception type that adds no fields or behaviour to Exception; its type alone tells
 * handlers which failure occurred.
 */
using System;

namespace PrivaTix.Common.Exceptions
{
    public class ContactNotValidException : Exception
    {
        public ContactNotValidException()
        {
        }

        public ContactNotValidException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Wraps an underlying exception so its details and stack trace survive through
        /// InnerException.
        /// </summary>
        public ContactNotValidException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
