using System;
using System.Xml.Serialization;

namespace taltaTro.Hurricane.Entities
{
    /// <summary>
    /// Represents the base class for an entity.
    /// </summary>
    public class Entity
    {
        /// <summary>
        /// Gets the unique entity instance identifier.
        /// </summary>
        [XmlIgnore]
        public Guid EntityInstanceIdentifier { get; private set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        public Guid EntityIdentifier { get; set; }

        /// <summary>
        /// Default Entity constructor.
        /// </summary>
        protected Entity()
        {
            // The instance identifier is excluded from XML, so a deserialized copy gets a new one
            // while EntityIdentifier is restored from the data.
            EntityInstanceIdentifier = Guid.NewGuid();
            EntityIdentifier = Guid.NewGuid();
        }
    }
}
