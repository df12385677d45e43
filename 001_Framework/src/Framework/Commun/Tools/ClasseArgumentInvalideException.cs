/*
 * ConsoleArgParser throws this when the argument class has no property with an Option attribute;
 * every constructor, serialization included, only forwards to InvalidOperationException.
 */
using System;
using System.Runtime.Serialization;

namespace Framework.Commun.Tools
{
    [Serializable]
    public class ClasseArgumentInvalideException : InvalidOperationException
    {
        public ClasseArgumentInvalideException() { }

        public ClasseArgumentInvalideException(string message) : base(message) { }

        public ClasseArgumentInvalideException(string message, Exception innerException) : base(message, innerException) { }

        protected ClasseArgumentInvalideException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
