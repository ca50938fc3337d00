/*
 * Defines a distinct exception type deriving straight from Exception with no added state, so
 * callers can catch this case by type alone.
 */
using System;

namespace PrivaTix.Common.Exceptions
{
    public class ContactEmailNotValidException : Exception
    {
        public ContactEmailNotValidException()
        {
        }

        public ContactEmailNotValidException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Passes the causing exception to the base class, where it stays reachable through
        /// InnerException.
        /// </summary>
        public ContactEmailNotValidException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
