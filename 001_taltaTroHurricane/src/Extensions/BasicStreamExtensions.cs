using System.IO;

namespace taltaTro.Hurricane.Extensions
{
    public static class BasicStreamExtensions
    {
        public static byte[] ToBytes(this Stream stream)
        {
            if (stream is MemoryStream)
            {
                return ((MemoryStream)stream).ToArray();
            }

            // Reads from the current position, and a single Read call may return fewer bytes than
            // the length.
            var result = new byte[stream.Length];
            stream.Read(result, 0, result.Length);

            return result;
        }
    }
}
