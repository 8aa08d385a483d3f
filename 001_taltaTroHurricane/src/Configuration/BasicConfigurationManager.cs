using System;
using taltaTro.Hurricane.Extensions;

namespace taltaTro.Hurricane.Configuration
{
    /// <summary>
    /// Turns settings objects into XML bytes and back using the serialization extensions.
    /// </summary>
    public static class BasicConfigurationManager
    {
        /// <summary>
        /// Saves a configuration setting into a <see cref="byte[]"/> array.
        /// </summary>
        /// <param name="settings">
        /// An instance of a type which is marked as <see cref="Serializable"/>
        /// or for which there is a custom serializer.
        /// </param>
        /// <returns>
        /// A <see cref="byte[]"/> array containing the Xml which represents the settings type.
        /// </returns>
        public static byte[] SaveSettings(object settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            // The bytes produced here are the format GetSettings expects; both sides must use the
            // same type T.
            return settings.SerializeToXml();
        }

        /// <summary>
        /// Builds a specific setting object of type T from a provided <see cref="byte[]"/> array.
        /// </summary>
        /// <typeparam name="T">The target type</typeparam>
        /// <param name="settingsBuffer">A <see cref="byte[]"/>. The settings array.</param>
        /// <returns>
        /// An instance of T containing the data stored in the <see cref="byte[]"/> array.
        /// </returns>
        public static T GetSettings<T>(byte[] settingsBuffer)
        {
            // No null check is made here, unlike SaveSettings.
            return settingsBuffer.DeSerializeFromXml<T>();
        }
    }
}
