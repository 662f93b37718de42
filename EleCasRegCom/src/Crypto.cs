using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace EleCasRegCom
{
    public class Crypto
    {
        /// <summary>
        /// The one-argument overloads use this passphrase. Changing it makes strings encrypted
        /// earlier impossible to decrypt.
        /// </summary>
        private const string pass = @"CHANGE_ME_PASSPHRASE";
        
       
        /// <summary>
        /// MD5 šifrovanje 
        /// </summary>
        /// <param name="input">Ulazna reč</param>
        /// <returns>MD5 šifrovanje</returns>
        public static string MD5ToHex(string input)
        {
            // Returns 32 uppercase hex characters. Encoding.Default is the machine's ANSI code
            // page, so non-ASCII input can hash differently on machines with other code pages.
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.Default.GetBytes(input);
            byte[] hashBytes = md5Hasher.ComputeHash(bytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Šifrovanje ulaznog stringa. Koristi se statički private password.
        /// </summary>
        /// <param name="inputText"></param>
        /// <returns></returns>
        public static string EncryptString(string InputText)
        {
            return EncryptString(InputText, pass);
        }

        /// <summary>
        /// Dešifrovanje ulaznog stringa. Koristi se statički private password.
        /// </summary>
        /// <param name="inputText"></param>
        /// <returns></returns>
        public static string DecryptString(string inputText)
        {
            return DecryptString(inputText, pass);
        }

        /// <summary>
        /// Šifrovanje ulaznog stringa.  
        /// </summary>
        /// <param name="inputText">Tekst koji se šifruje</param>
        /// <param name="Password">Šifra</param>
        /// <returns></returns>
        public static string EncryptString(string InputText, string Password)
        {

            // Key and IV both come from the password alone, so the same password and text always
            // give the same output.
            RijndaelManaged RijndaelCipher = new RijndaelManaged();

            // First we need to turn the input strings into a byte array. 
            byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText);

            // The salt is the ASCII text of the password length; a 12-character password gives the
            // bytes of "12". DecryptString must derive it the same way.
            byte[] Salt = System.Text.Encoding.ASCII.GetBytes(Password.Length.ToString());


            // generate the key from the shared secret and the salt 
            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);

            // Create a encryptor from the existing SecretKey bytes. 
            // We use 32 bytes for the secret key 
            // (the default Rijndael key length is 256 bit = 32 bytes) and 
            // then 16 bytes for the IV (initialization vector), 
            // (the default Rijndael IV length is 128 bit = 16 bytes) 
            ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

            // Create a MemoryStream that is going to hold the encrypted bytes  
            MemoryStream memoryStream = new MemoryStream();

            // Create a CryptoStream through which we are going to be pumping our data.  
            // CryptoStreamMode.Write means that we are going to be writing data  
            // to the stream and the output will be written in the MemoryStream  
            // we have provided. (always use write for the encryption)  
            CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);

            // Start the encryption process.  
            cryptoStream.Write(PlainText, 0, PlainText.Length);

            // Finish encrypting.  
            cryptoStream.FlushFinalBlock();

            // Convert our encrypted data from a memory stream into a byte array.  
            byte[] CipherBytes = memoryStream.ToArray();

            // Close both streams.  
            memoryStream.Close();
            cryptoStream.Close();

            // Convert encrypted data into a base64-encoded string.  
            // A common mistake would be to use an Encoding class for that.   
            // It does not work,   because not all byte values can be   
            // represented by characters. We are going to be using Base64 encoding   
            // That is designed exactly for what we are trying to do.

            string EncryptedData = Convert.ToBase64String(CipherBytes);

            return EncryptedData;
        }
        /// <summary>
        /// Dešifrovanje ulaznog stringa. 
        /// </summary>
        /// <param name="inputText">Tekst koji se dešifruje</param>
        /// <param name="Password">Šifra</param>
        /// <returns></returns>
        public static string DecryptString(string InputText, string Password)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();

            // Input that is not Base64 throws FormatException. A wrong password normally fails the
            // padding check and throws CryptographicException.
            byte[] EncryptedData = Convert.FromBase64String(InputText);
            byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());

            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);

            // The 32 key bytes must be taken before the 16 IV bytes, matching the encryptor,
            // because each GetBytes call continues the same derived stream.
            ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

            MemoryStream memoryStream = new MemoryStream(EncryptedData);

            CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
            // Plaintext is never longer than the ciphertext, so this buffer is large enough.
            // Unicode text takes 2 bytes per character.
            byte[] PlainText = new byte[EncryptedData.Length];

            int DecryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length);

            memoryStream.Close();
            cryptoStream.Close();

            // Only DecryptedCount bytes are decoded, so the unused tail of the buffer is left out.
            string DecryptedData = Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);

            return DecryptedData;
        }

        public static bool IsBase64String(string s)
        {
 
 
            // Base64 length is always a multiple of 4, so other lengths are rejected without
            // decoding. Any decode failure also returns false.
            if (s.Length % 4 != 0) { return false; }
 
 
            try
            {
              MemoryStream stream = new MemoryStream( Convert.FromBase64String(s));
              return true;
            }
 
 
            catch
            {
              return false;
            }
        }
    }
}
