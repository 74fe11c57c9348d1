/*
 * Defines the program's exception type, which can carry a logger Status and the inner exception's
 * message alongside its own message.
 */
using System;
using System.Runtime.Serialization;
using EvraVio.CYROREX.Model.Logger;

namespace EvraVio.CYROREX.Model.Exceptions
{
    // Based on: https://stackoverflow.com/a/982882/8766845
   
    [Serializable]
    public class CYROREXException : Exception
    {
        public EvraVio.CYROREX.Model.Logger.Status Status { get; }
        /// <summary>
        /// Overrides the base Message with its own property, so Message returns only what these
        /// constructors assign.
        /// </summary>
        public override string Message { get; }
        public string InnerExceptionMessage { get; }

        public CYROREXException() {}

        public CYROREXException(string message) : base(message)
        {
            Message = message;
        }
        
        public CYROREXException(EvraVio.CYROREX.Model.Logger.Status status, string message) : base()
        {
            Status = status;
            Message = message;
        }

        public CYROREXException(string message, Exception innerException) : base(message, innerException)
        {
            Message = message;
            // Copies the inner exception's text at construction, so innerException must not be
            // null here.
            InnerExceptionMessage = innerException.Message;
        }

        protected CYROREXException(SerializationInfo info,
            StreamingContext context) : base(info, context) { }

    }
}
