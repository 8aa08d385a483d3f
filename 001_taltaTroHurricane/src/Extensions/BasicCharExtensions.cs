/*
 * Turns a char array into bytes with the given encoding, or with UTF-16 little-endian
 * (Encoding.Unicode) when none is given.
 */
namespace taltaTro.Hurricane.Extensions
{
    public static class BasicCharExtensions
    {
        public static byte[] ToByte(this char[] data, System.Text.Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = System.Text.Encoding.Unicode;
            }

            return encoding.GetBytes(data);
        }
    }
}
