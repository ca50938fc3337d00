/*
 * Defines an exception type adding nothing beyond Exception itself, letting catch blocks pick out
 * this particular failure.
 */
using System;

namespace PrivaTix.Common.Exceptions
{
    public class SubjectNotValidException : Exception
    {
        /// <summary>
        /// Without a message, Message falls back to the default text from the base Exception class.
        /// </summary>
        public SubjectNotValidException()
        {
        }

        public SubjectNotValidException(string message)
            : base(message)
        {
        }

        public SubjectNotValidException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
