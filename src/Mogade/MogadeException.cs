/*
 * Exception for service failures. The ErrorMessage overloads copy its Message, and only the
 * two-argument ErrorMessage overload also keeps it in Details.
 */
namespace Mogade
{
    using System;

    public class MogadeException : Exception
    {
        public MogadeException()
        {
        }

        /// <summary>
        /// Forwards the message's own text and inner exception, leaving Details unset.
        /// </summary>
        public MogadeException(ErrorMessage message) : 
            this(message.Message, message.InnerException)
        {
        }

        public MogadeException(string message) : base(message)
        {
        }

        public MogadeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public MogadeException(ErrorMessage message, Exception innerException) : base(message.Message, innerException)
        {
            this.Details = message;
        }

        public ErrorMessage Details { get; set; }
    }
}
