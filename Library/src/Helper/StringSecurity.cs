/*
 * Converts text to and from Base64 through its UTF-8 bytes, wrapping any failure in a plain
 * Exception that carries the original message.
 */
using System;
using System.Text;

namespace Library.Helper
{
    public class StringSecurity
    {
        public static string base64Encode(string data)
        {
            try
            {
                byte[] encData_byte = new byte[data.Length];
                encData_byte = System.Text.Encoding.UTF8.GetBytes(data);
                // Example: "hi" gives the bytes 0x68 0x69, which encode as "aGk=".
                return Convert.ToBase64String(encData_byte);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in base64Encode" + ex.Message);
            }
        }
        public static string base64Decode(string data)
        {
            try
            {
                System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
                System.Text.Decoder utf8Decode = encoder.GetDecoder();

                // Input that isn't valid Base64 throws here and surfaces as "Error in
                // base64Decode: " plus the message; a null argument fails the same way.
                byte[] todecode_byte = Convert.FromBase64String(data);
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                return new String(decoded_char);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in base64Decode: " + ex.Message);
            }
        }
    }
}
