/*
 * InvalidOperationException subtype with the usual message, inner-exception and serialization
 * constructors; it adds no members of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Framework.Data.Migrations
{
    [Serializable]
    internal class EmptyOperationException : InvalidOperationException
    {
        public EmptyOperationException()
        {
        }

        public EmptyOperationException(string message) : base(message)
        {
        }

        public EmptyOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when an instance is rebuilt by serialization.
        /// </summary>
        protected EmptyOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
