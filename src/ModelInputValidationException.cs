namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// An exception indicating an invalid value in the model.
    /// </summary>
    [Serializable]
    public class ModelInputValidationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInputValidationException"/> class.
        /// </summary>
        public ModelInputValidationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInputValidationException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ModelInputValidationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInputValidationException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ModelInputValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInputValidationException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected ModelInputValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
