using System;

namespace taltaTro.Hurricane.Extensions
{
    /// <summary>
    /// Deep copy is just Serialize followed by DeSerialize, so it inherits both their rules.
    /// </summary>
    public static class GeneralObjectExtensions
    {
        /// <summary>
        /// Primary use of this extension would be to create a full and unique copy of an object, if your object
        /// implements [Serializable] attribute and of course, if your stuff is serializable (ie. doesn't contain
        /// pointers to unmanaged code, or Control objects) then you should be able to make a full duplicate of it
        /// with this extension.
        /// </summary>
        public static object TryDeepCopy(this object objectItem)
        {

            //only works if parameter is marked with [Serializable]
            return objectItem.Serialize().DeSerialize();
        }
    }
}
