namespace taltaTro.Hurricane.InterOp.Marshalling
{
    /// <summary>
    /// Turns instances into bytes and back through their <see cref="MarshalMap{T}"/>.
    /// </summary>
    public static class Marshaller
    {
        /// <summary>
        /// Gives exactly the bytes that the map covers for the instance.
        /// </summary>
        public static byte[] GetData<TMap, T>(T instance) where TMap : MarshalMap<T>, new()
        {
            return new TMap().Marshall(instance);
        }

        /// <summary>
        /// Reads a new instance from the data, the map's offsets counted from startIndex.
        /// </summary>
        public static T GetInstance<TMap, T>(byte[] data, int startIndex)
            where TMap : MarshalMap<T>, new()
            where T : new()
        {
            var instance = new T();
            new TMap().Unmarshall(instance, data, startIndex);

            return instance;
        }
    }
}
