using System.Runtime.Serialization;

namespace taltaTro.Hurricane.Communication
{
    /// <summary>
    /// Represents a communication result.
    /// </summary>
    [DataContract]
    public class CommunicationResult
    {
        private string _exceptionMessage;

        /// <summary>
        /// Gets or sets a value indicating whether the request succeeded.
        /// </summary>
        [DataMember]
        public bool RequestSucceeded { get; set; }

        /// <summary>
        /// Gets or sets an <see cref="System.Exception"/> message if the request did not succeed.
        /// </summary>
        [DataMember]
        public string ExceptionMessage
        {
            get
            {
                return _exceptionMessage;
            }
            set
            {
                _exceptionMessage = value;
                // Setting a message marks the request failed; clearing it to null or whitespace
                // marks it succeeded again, overriding any earlier explicit value.
                RequestSucceeded = string.IsNullOrWhiteSpace(ExceptionMessage);
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CommunicationResult()
        {
            // A new result counts as successful until an exception message is assigned.
            RequestSucceeded = true;
        }
    }
}
