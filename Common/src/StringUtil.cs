/*
 * Extension methods convert between strings and UTF-8 bytes, so Bytes2String undoes String2Bytes.
 */
namespace Common
{
	public static class StringUtil
	{
        public static byte[] String2Bytes(this string txt) {
            return System.Text.Encoding.UTF8.GetBytes(txt);
        }
        public static string Bytes2String(this byte[] bytes) {
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

    }
}
