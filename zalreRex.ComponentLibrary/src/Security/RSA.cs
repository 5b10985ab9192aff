using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace zalreRex.ComponentLibrary.Security {

    public class RSA {

        /// <summary>
        /// Element 0 holds the private key XML, element 1 the public key XML.
        /// </summary>
        public static string[] generateKeyPair() {

            System.Security.Cryptography.RSA _rsa = System.Security.Cryptography.RSA.Create();

            return new string[] {
                        _rsa.ToXmlString(true), // Private Key
				        _rsa.ToXmlString(false) // Public Key
			        };
        }

        public static string EncryptString(string inputString, string xmlPublicKey) {
            int dwKeySize = 1024;
            RSACryptoServiceProvider rsaSimple = new RSACryptoServiceProvider(dwKeySize);

            rsaSimple.FromXmlString(xmlPublicKey);
            // The block size follows the size of the key handed in.
            dwKeySize = rsaSimple.KeySize;

            // A 1024 bit key gives 128 bytes per RSA block.
            int keySize = dwKeySize / 8;

            // UTF-32 uses 4 bytes per character, so a 43 character string gives 172 bytes, split
            // into blocks of 86 and 86 with a 1024 bit key.
            byte[] bytes = Encoding.UTF32.GetBytes(inputString);

            // OAEP padding with SHA-1 takes 42 bytes, leaving 86 plaintext bytes per 1024 bit block.
            int maxLength = keySize - 42;
            int dataLength = bytes.Length;
            int iterations = dataLength / maxLength;

            StringBuilder stringBuilder = new StringBuilder();

            // Runs iterations + 1 times; when the length is an exact multiple of 86, the last pass
            // encrypts an empty block.
            for (int index = 0; index <= iterations; index++) {
                byte[] tempBytes = new byte[dataLength - maxLength * index > maxLength ?
                                                             maxLength : dataLength - maxLength * index];

                Buffer.BlockCopy(bytes, maxLength * index, tempBytes, 0, tempBytes.Length);
                byte[] encryptedBytes = rsaSimple.Encrypt(tempBytes, true);

                // Reversing the ciphertext bytes must be mirrored by the reversal in
                // DecryptString.
                Array.Reverse(encryptedBytes);
                // Each 128 byte block of a 1024 bit key becomes 172 Base64 characters, and the
                // blocks are concatenated without separators.
                stringBuilder.Append(Convert.ToBase64String(encryptedBytes));
            }

            return stringBuilder.ToString();
        }

        public static string DecryptString(string inputString, string xmlPrivateKey) {
            int dwKeySize = 1024;

            RSACryptoServiceProvider rsaSimple = new RSACryptoServiceProvider(dwKeySize);

            rsaSimple.FromXmlString(xmlPrivateKey);
            dwKeySize = rsaSimple.KeySize;

            // For a 1024 bit key, 128 bytes is not divisible by 3, so the block size is
            // 42 * 4 + 4 = 172 characters, matching one encrypted block.
            int base64BlockSize = ((dwKeySize / 8) % 3 != 0) ? (((dwKeySize / 8) / 3) * 4) + 4 : ((dwKeySize / 8) / 3) * 4;

            // Integer division drops any trailing characters that do not fill a whole block.
            int iterations = inputString.Length / base64BlockSize;

            ArrayList arrayList = new ArrayList();

            for (int i = 0; i < iterations; i++) {
                byte[] encryptedBytes = Convert.FromBase64String(inputString.Substring(base64BlockSize * i, base64BlockSize));

                Array.Reverse(encryptedBytes);

                // my byte data remains attached in the list, if there are multiple values
                arrayList.AddRange(rsaSimple.Decrypt(encryptedBytes, true));
            }

            // The collected bytes are decoded as UTF-32, matching the encoding used in
            // EncryptString.
            return Encoding.UTF32.GetString(arrayList.ToArray(Type.GetType("System.Byte")) as byte[]);
        }

        /// <summary>
        /// Hashes the ASCII bytes of the text with SHA-1 and signs with the key from the XML;
        /// characters outside ASCII all map to the same byte.
        /// </summary>
        private string Sign(string textToSign, string privateKey) {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSAPKCS1SignatureFormatter RSAFormatter = new RSAPKCS1SignatureFormatter(RSA);


            System.Security.Cryptography.RSA rsaprivate = System.Security.Cryptography.RSA.Create();
            rsaprivate.FromXmlString(privateKey);

            ASCIIEncoding encoding = new ASCIIEncoding();

            SHA1Managed sha1 = new SHA1Managed();
            byte[] encodedSigningBytes = encoding.GetBytes(textToSign);

            RSAFormatter.SetHashAlgorithm("SHA1");

            RSAFormatter.SetKey(rsaprivate);


            byte[] signedBytes = RSAFormatter.CreateSignature(sha1.ComputeHash(encodedSigningBytes));

            return Convert.ToBase64String(signedBytes);
        }

        /// <summary>
        /// Must use the same ASCII encoding and SHA-1 hash as Sign, or valid signatures fail to
        /// verify.
        /// </summary>
        private bool validateSign(string textToValidate, string signToValidate, string publicKey) {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSAPKCS1SignatureDeformatter RSADeformatter = new RSAPKCS1SignatureDeformatter(RSA);

            System.Security.Cryptography.RSA rsaopen = System.Security.Cryptography.RSA.Create();
            rsaopen.FromXmlString(publicKey);

            SHA1Managed sha1 = new SHA1Managed();
            ASCIIEncoding encoding = new ASCIIEncoding();

            RSADeformatter.SetHashAlgorithm("SHA1");
            RSADeformatter.SetKey(rsaopen);

            byte[] encodedValidateBytes = encoding.GetBytes(textToValidate);
            byte[] signedBytes = Convert.FromBase64String(signToValidate);

            return RSADeformatter.VerifySignature(sha1.ComputeHash(encodedValidateBytes), signedBytes);
        }

    }
}
