/*
 * Hashes a string's UTF-8 bytes with SHA-1 and returns the 20-byte digest as 40 lower-case hex
 * characters.
 */
#region Using Directives

using System;
using System.Text;
using System.Security.Cryptography;

#endregion

namespace Library.Helper
{
    public class HashHelper
    {
        #region Static SHA1 Hasing

        public static string GetSHA1Hash(string strString)
        {

            SHA1CryptoServiceProvider SHA1 = new SHA1CryptoServiceProvider();
            byte[] HashPass;
            string ASCIIPass = string.Empty;
            string tmpHash = string.Empty;
          
            HashPass = Encoding.UTF8.GetBytes(strString);
            foreach (byte chr in SHA1.ComputeHash(HashPass))
            {
                // Base-16 conversion drops the leading zero, so single digits are padded: byte 10
                // gives "a" and is written as "0a".
                tmpHash = Convert.ToString(chr, 16);
                if (tmpHash.Length == 1)
                  tmpHash = "0" + tmpHash;
               ASCIIPass += tmpHash;
            }

            return ASCIIPass;

        }
        #endregion
    }
}
