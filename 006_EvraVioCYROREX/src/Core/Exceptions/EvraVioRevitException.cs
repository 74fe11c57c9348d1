/*
 * An exception type that keeps the message it was given in its own Message property and copies the
 * inner exception's message into InnerExceptionMessage.
 */
using Autodesk.Revit.DB;
using System;
using System.Runtime.Serialization;

namespace EvraVio.CYROREX.Core.Exceptions
{
    [Serializable()]
    public class EvraVioRevitException : Exception
    {
        /// <summary>
        /// Message overrides the base property, so the parameterless and serialization constructors
        /// leave it null.
        /// </summary>
        public override string Message { get; }
        public string InnerExceptionMessage { get; }

        public EvraVioRevitException() : base() { }

        public EvraVioRevitException(string message) : base(message)
        {
            Message = message;
        }

        public EvraVioRevitException(string message, Exception innerException)
                : base(message, innerException)
        {
            Message = message;
            // innerException is read without a null check, so callers of this overload must pass
            // one.
            InnerExceptionMessage = innerException.Message;
        }

        protected EvraVioRevitException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
