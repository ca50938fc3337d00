/*
 * Defines a plain Exception subclass with no extra data; handlers can tell this failure apart by
 * catching its type.
 */
using System;

namespace PrivaTix.Common.Exceptions
{
    public class EMailAddressNotValidException : Exception
    {
        public EMailAddressNotValidException()
        {
        }

        public EMailAddressNotValidException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Forwarding inner to the base keeps the original cause available to handlers and logs via
        /// InnerException.
        /// </summary>
        public EMailAddressNotValidException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
