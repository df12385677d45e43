using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Framework.Commun
{
    /// <summary>
    /// Exception liée à une mauvaise utilisation du framework
    /// </summary>
    public class MauvaiseUtilisationFramewokException : Exception
    {
        /// <summary>
        /// Constructeur 
        /// </summary>
        public MauvaiseUtilisationFramewokException() : base()
        {
        }

        /// <summary>
        /// Constructeur 
        /// </summary>
        public MauvaiseUtilisationFramewokException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructeur 
        /// </summary>
        public MauvaiseUtilisationFramewokException(string format, params object[] args) : base(string.Format(CultureInfo.InvariantCulture, format, args) )
        {
        }

        /// <summary>
        /// Constructeur 
        /// </summary>
        public MauvaiseUtilisationFramewokException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructeur 
        /// </summary>
        public MauvaiseUtilisationFramewokException(string format, Exception innerException, params object[] args) : base(string.Format(CultureInfo.InvariantCulture, format, args), innerException)
        {
        }
    }

    /// <summary>
    /// Represents errors that occur during application execution.
    /// </summary>
    [Serializable]
    public class ValvidexException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValvidexException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ValvidexException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValvidexException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception</param>
        public ValvidexException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValvidexException"/> class.
        /// </summary>
        protected ValvidexException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValvidexException"/> class.
        /// </summary>
        public ValvidexException()
        {
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info" /> parameter is a null reference (Nothing in Visual Basic). </exception>
        /// <filterpriority>2</filterpriority>
        /// <permissionset class="System.Security.Permissions.SecurityPermission" version="1" Flags="SerializationFormatter" />
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the base Exception state is written here, because this class adds no fields.
            // Any field added later must be stored in info at this point and read back in the
            // protected constructor taking SerializationInfo and StreamingContext. Otherwise its
            // value is lost when the exception is serialized and rebuilt. Derived classes that
            // override this method must still call it so the message and inner exception are kept.
            base.GetObjectData(info, context);
        }
    }
}
