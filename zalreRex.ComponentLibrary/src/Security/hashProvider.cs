/*
 * Hashes bytes, a string or a file's contents with the chosen algorithm and returns the digest as
 * Base64. The string and file overloads only turn their input into bytes for the byte array
 * version.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace zalreRex.ComponentLibrary.Security {
    public enum Hashmethods { MD5, Sha1, Sha265, Sha384, Sha512 }

    public class hashProvider {

        public static string calculateHash(byte[] data, Hashmethods method) {
            HashAlgorithm _algo = null;

            switch (method) {

                case Hashmethods.MD5:_algo = MD5.Create(); break;
                case Hashmethods.Sha1: _algo = SHA1.Create(); break;
                case Hashmethods.Sha265: _algo = SHA256.Create(); break;
                case Hashmethods.Sha384: _algo = SHA384.Create(); break;
                case Hashmethods.Sha512: _algo = SHA512.Create(); break;

            }

            // Base64 of the raw digest: 16 MD5 bytes give 24 characters and 32 SHA256 bytes give
            // 44.
            return Convert.ToBase64String(_algo.ComputeHash(data));
        }

        public static string calculateHash(string data, Hashmethods method) {
            // Encoding.Default depends on the system, so non-ASCII text can hash differently on
            // machines with other settings.
            return calculateHash(Encoding.Default.GetBytes(data), method);
        }

        public static string calculateHash(FileInfo data, Hashmethods method) {
            using(FileStream _fs = data.OpenRead()) {
                byte[] _data = new byte[_fs.Length];
                _fs.Read(_data, 0, (int)_fs.Length);

                return calculateHash(_data, method);
            }
        }

    }

}
