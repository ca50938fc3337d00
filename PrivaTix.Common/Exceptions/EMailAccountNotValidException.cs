/*
 * Defines a separate catchable exception type with the three usual Exception constructors, each
 * forwarding to the base without adding state.
 */
using System;

namespace PrivaTix.Common.Exceptions
{
    public class EMailAccountNotValidException : Exception
    {
        public EMailAccountNotValidException()
        {
        }

        /// <summary>
        /// The message is stored by the base class and returned unchanged from Message.
        /// </summary>
        public EMailAccountNotValidException(string message)
            : base(message)
        {
        }

        public EMailAccountNotValidException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
