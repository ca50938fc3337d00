/*
 * Signals that a required mail account setting is missing; as an ArgumentNullException, handlers
 * for that type or for ArgumentException also catch it.
 */
namespace PrivaTix.Common.Exceptions
{
    using System;

    public class EMailAccountInformationNullException : ArgumentNullException
    {
        public EMailAccountInformationNullException()
            : base()
        {

        }

        public EMailAccountInformationNullException(string message)
            : base(null, message)
        {

        }

        public EMailAccountInformationNullException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
