/*
 * Encrypts strings with Triple DES in CBC mode, then seals the ciphertext with the current Windows
 * user's DPAPI key and Base64-encodes it. Decrypt runs the same path backwards: Base64, DPAPI,
 * Triple DES, UTF-8. Both methods return an empty string for null or empty input, and both depend
 * on the shared KEY and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace c {
internal class Crypto {

  /// <summary>
  /// Sixteen bytes select two-key Triple DES.
  /// </summary>
  private static readonly byte[] KEY = {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10};
  /// <summary>
  /// Eight bytes, matching the 64-bit block size that CBC needs for its IV.
  /// </summary>
  private static readonly byte[] IV = {0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38};
  public static string Encrypt(string str) {
    string result;
    byte[] bytes = null;
    if (string.IsNullOrEmpty(str)) {
      result = "";
    } else {
      using (TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider())
      using (MemoryStream memoryStream = new MemoryStream())
      using (CryptoStream cryptoStream = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateEncryptor(KEY, IV), CryptoStreamMode.Write)) {
        // With the default PKCS7 padding, the three-byte input "abc" becomes one 8-byte block, and
        // eight bytes become two blocks.
        bytes = Encoding.UTF8.GetBytes(str);
        cryptoStream.Write(bytes, 0, bytes.Length);
        // Closing flushes the final padded block into memoryStream, so ToArray must come after
        // this call.
        cryptoStream.Close();
        byte[] value = memoryStream.ToArray();
        memoryStream.Close();
        // Sealed with a key of the user's own (DPAPI), so KEY alone can't open it.
        result = Convert.ToBase64String(ProtectedData.Protect(value, null, DataProtectionScope.CurrentUser));
      }
    }
    return result;
  }
  public static string Decrypt(string str) {
    string result;
    byte[] bytes = null;
    byte[] array = null;
    if (string.IsNullOrEmpty(str)) {
      result = "";
    } else {
      using (TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider())
      using (MemoryStream memoryStream = new MemoryStream())
      using (CryptoStream cryptoStream = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateDecryptor(KEY, IV), CryptoStreamMode.Write)) {
        char[] chars = str.ToCharArray();
        // Input that isn't Base64 throws FormatException here, which the caller receives.
        bytes = Convert.FromBase64CharArray(chars, 0, chars.Length);
        try {
          bytes = ProtectedData.Unprotect(bytes, null, DataProtectionScope.CurrentUser);
        } catch (CryptographicException) {
          // A value saved before it was sealed with the user's key
        }
        // If unsealing failed, bytes still hold the decoded Base64 and are decrypted as they are.
        cryptoStream.Write(bytes, 0, bytes.Length);
        // Closing writes the last block and checks its padding, so bytes that aren't valid
        // ciphertext throw CryptographicException here.
        cryptoStream.Close();
        array = memoryStream.ToArray();
        memoryStream.Close();
        result = Encoding.UTF8.GetString(array);
      }
    }
    return result;
  }
}
}
