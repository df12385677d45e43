using System;
using System.Text;

namespace SELDANIX.IHMPAR
{
    internal static class Base64Conversions
    {
        /// <summary>
        /// Encodes a string as Base 64.
        /// </summary>
        /// <param name="text">string to encode</param>
        /// <param name="encoding"> text encoding</param>
        /// <returns>the string encoded in Base64, or <c>null</c> if <c>text</c> is <c>null</c></returns>
        public static string EncodeBase64(this string text, Encoding encoding = null)
        {
            if (text == null)
            {
                return null;
            }

            // default encoding is UTF8
            encoding = encoding ?? Encoding.UTF8;

            // Encoding and decoding must use the same encoding; UTF8 is used when none is given.
            byte[] textAsBytes = encoding.GetBytes(text);
            return Convert.ToBase64String(textAsBytes);
        }

        /// <summary>
        /// Decodes a Base 64 string to a simple string.
        /// </summary>
        /// <param name="encodedText">Base 64 string</param>
        /// <param name="encoding"> text encoding</param>
        /// <returns>the string decoded to String format, or <c>null</c> if <c>text</c> is <c>null</c></returns>
        public static string DecodeBase64(this string encodedText, Encoding encoding = null)
        {
            if (encodedText == null)
            {
                return null;
            }

            // default encoding in UTF8
            encoding = encoding ?? Encoding.UTF8;

            // Throws FormatException when the input is not valid Base64.
            byte[] encodedTextAsBytes = Convert.FromBase64String(encodedText);
            return encoding.GetString(encodedTextAsBytes);
        }

        /// <summary>
        /// Reads each pair of hex digits as one character code, so "4142" gives "AB". An empty
        /// string is returned for null or odd-length input, and a non-hex pair throws.
        /// </summary>
        public static string DecodeHexa(this string encodedText)
        {
            string result = String.Empty;
            if (encodedText == null || encodedText.Length % 2 != 0) return result;
            for (int t = 0; t < encodedText.Length; t += 2)
            {
                string paireHexa = encodedText[t].ToString() + encodedText[t + 1].ToString();
                result = result + Convert.ToChar(Convert.ToUInt32(paireHexa, 16));
            }
            return result;
        }
    }
}
