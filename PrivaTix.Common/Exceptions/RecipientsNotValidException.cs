/*
 * Defines an exception type distinguished from Exception only by its type, since its constructors
 * just forward to the base.
 */
using System;

namespace PrivaTix.Common.Exceptions
{
    public class RecipientsNotValidException : Exception
    {
        public RecipientsNotValidException()
        {
        }

        public RecipientsNotValidException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Chains the triggering exception through InnerException so the root cause is not lost.
        /// </summary>
        public RecipientsNotValidException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
