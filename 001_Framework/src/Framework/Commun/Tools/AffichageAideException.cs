/*
 * Exception that carries a help text; ConsoleArgParser throws it with the generated usage text
 * when parsing fails. The constructors only forward to InvalidOperationException.
 */
using System;


namespace Framework.Commun.Tools
{
    [Serializable]
    public class AffichageAideException : InvalidOperationException
    {
        public AffichageAideException()
        { }

        public AffichageAideException(string message)
            : base(message)
        { }

        public AffichageAideException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected AffichageAideException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
