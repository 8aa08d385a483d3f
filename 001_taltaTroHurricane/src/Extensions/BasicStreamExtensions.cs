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

            // Reads the whole stream, as ToArray does, and Read is called until every byte is in.
            var result = new byte[stream.Length];
            stream.Position = 0;
            var offset = 0;
            int read;
            while (offset < result.Length && (read = stream.Read(result, offset, result.Length - offset)) > 0)
            {
                offset += read;
            }

            return result;
        }
    }
}
