using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace c {
internal class Crypto {

  private static readonly byte[] KEY = {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10};
  private static readonly byte[] V = {0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38};
  public static string Encrypt(string str) {
    string result;
    MemoryStream memoryStream = null;
    CryptoStream cryptoStream = null;
    byte[] bytes = null;
    if (string.IsNullOrEmpty(str)) {
      result = "";
    } else {
      TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
      try {
        MemoryStream memoryStream2 = new MemoryStream();
        try {
          memoryStream = memoryStream2;
          CryptoStream cryptoStream2 = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateEncryptor(KEY, V), CryptoStreamMode.Write);
          try {
            cryptoStream = cryptoStream2;
            bytes = Encoding.UTF8.GetBytes(str);
            cryptoStream.Write(bytes, 0, bytes.Length);
            cryptoStream.Close();
            byte[] value = memoryStream.ToArray();
            memoryStream.Close();
            // Sealed with a key of the user's own (DPAPI), so KEY alone can't open it.
            string result2 = Convert.ToBase64String(ProtectedData.Protect(value, null, DataProtectionScope.CurrentUser));
            result = result2;
          } finally {
            if (cryptoStream2 != null) {
              ((IDisposable)cryptoStream2).Dispose();
            }
          }
        } finally {
          if (memoryStream2 != null) {
            ((IDisposable)memoryStream2).Dispose();
          }
        }
      } finally {
        if (tripleDESCryptoServiceProvider != null) {
          ((IDisposable)tripleDESCryptoServiceProvider).Dispose();
        }
      }
    }
    return result;
  }
  public static string Decrypt(string str) {
    string result;
    MemoryStream memoryStream = null;
    CryptoStream cryptoStream = null;
    byte[] bytes = null;
    byte[] array = null;
    if (string.IsNullOrEmpty(str)) {
      result = "";
    } else {
      TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
      try {
        MemoryStream memoryStream2 = new MemoryStream();
        try {
          memoryStream = memoryStream2;
          CryptoStream cryptoStream2 = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateDecryptor(KEY, V), CryptoStreamMode.Write);
          try {
            cryptoStream = cryptoStream2;
            char[] chars = str.ToCharArray();
            bytes = Convert.FromBase64CharArray(chars, 0, chars.Length);
            try {
              bytes = ProtectedData.Unprotect(bytes, null, DataProtectionScope.CurrentUser);
            } catch (CryptographicException) {
              // A value saved before it was sealed with the user's key
            }
            cryptoStream.Write(bytes, 0, bytes.Length);
            cryptoStream.Close();
            array = memoryStream.ToArray();
            memoryStream.Close();
            string result2 = Encoding.UTF8.GetString(array);
            result = result2;
          } finally {
            if (cryptoStream2 != null) {
              ((IDisposable)cryptoStream2).Dispose();
            }
          }
        } finally {
          if (memoryStream2 != null) {
            ((IDisposable)memoryStream2).Dispose();
          }
        }
      } finally {
        if (tripleDESCryptoServiceProvider != null) {
          ((IDisposable)tripleDESCryptoServiceProvider).Dispose();
        }
      }
    }
    return result;
  }
}
}
