/*
 * NotImplementedException subtype with message, inner-exception and parameterless constructors.
 * ChoisirUnSgbd throws it for any unlisted database value.
 */
using System;

namespace Framework.Data.Migrations
{
    [Serializable]
    internal class YouHaveForgotImplementationException : NotImplementedException
    {
        public YouHaveForgotImplementationException(string message) : base(message)
        {
        }

        public YouHaveForgotImplementationException() { }

        public YouHaveForgotImplementationException(string message, Exception innerException) : base(message, innerException) { }

    }
}
