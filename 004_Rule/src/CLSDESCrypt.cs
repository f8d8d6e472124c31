/*
 * Encrypts and decrypts strings with DES, using the first 8 characters of the key as UTF-8 key
 * bytes and the same fixed IV in both methods. DesEncrypt returns Base64 text, and DesDecrypt
 * takes that Base64 text back to the UTF-8 plaintext, so a round trip needs the same key prefix.
 */
namespace Rule
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public class CLSDESCrypt
    {
        public static string DesEncrypt(string strText, string strEncrKey)
        {
            byte[] byKey = null;
            byte[] IV = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };
            try
            {
                // A key shorter than 8 characters makes Substring throw, and characters after the
                // eighth are ignored. Non-ASCII characters can give more than 8 bytes, which the
                // DES provider rejects.
                byKey = Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception e)
            {
                // Failures come back as a string starting with "error:" rather than as an
                // exception, so the result has to be checked for that prefix.
                return ("error:" + e.Message + "\r");
            }
        }

        public static string DesDecrypt(string strText, string sDecrKey)
        {
            byte[] byKey = null;
            byte[] IV = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };
            byte[] inputByteArray = new byte[strText.Length];
            try
            {
                byKey = Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                inputByteArray = Convert.FromBase64String(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                Encoding encoding = new UTF8Encoding();
                return encoding.GetString(ms.ToArray());
            }
            catch (Exception e)
            {
                // Unlike DesEncrypt, failures are rethrown as CryptographicException with the
                // original as the inner exception. These include bad Base64 and, usually, the
                // padding error a wrong key produces.
                throw new CryptographicException("error:" + e.Message + "\r", e);
            }
        }
    }
}
