/*
 * Converts strings to Base64 DES ciphertext and back, using one key and IV held in static fields
 * and turned into UTF-8 bytes on every call. Both methods write through a CryptoStream into a
 * MemoryStream and read its bytes only after FlushFinalBlock has written the final padded block.
 * On most failures they return their input instead of throwing, so a caller cannot tell from the
 * type alone whether it got a converted value.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lanrafen.SSO.Business.Helper
{
    public class CypherHelper
    {
        /// <summary>
        /// DES needs the UTF-8 bytes of key and iv to be exactly 8 bytes each; any other length
        /// makes CreateEncryptor or CreateDecryptor throw, which the methods turn into their
        /// fallback returns.
        /// </summary>
        private static string key = "CHANGEME";
        private static string iv = "CHANGEME";

        #region 加密
        /// <summary>
        /// 加密，如果出错返回原始字符串
        /// </summary>
        public static string Encrypt(string sourceString)
        {
            try
            {
                byte[] merKey = Encoding.UTF8.GetBytes(key);
                byte[] keyIV = Encoding.UTF8.GetBytes(iv);
                var provider = new DESCryptoServiceProvider();
                using (var mStream = new MemoryStream())
                {
                    byte[] inData = Encoding.UTF8.GetBytes(sourceString);
                    try
                    {
                        using (var cStream = new CryptoStream(mStream, provider.CreateEncryptor(merKey, keyIV), CryptoStreamMode.Write))
                        {
                            cStream.Write(inData, 0, inData.Length);
                            // Pads and writes the last block so mStream holds the whole ciphertext
                            // before ToArray reads it.
                            cStream.FlushFinalBlock();
                        }
                        return System.Convert.ToBase64String(mStream.ToArray());
                    }
                    catch
                    {
                        //如果出现错误，返回原始字符串
                        return sourceString;
                    }
                }
            }
            catch { }
            // Reached only when something outside the inner try throws, such as GetBytes on a null
            // sourceString; the caller then gets this fixed error text instead of ciphertext.
            return "DES加密出错";
        }
        #endregion


        #region 解密
        /// <summary>
        /// 解密，如果出错返回原字符串
        /// </summary>
        public static string Decrypt(string encryptedString)
        {

            byte[] merKey = Encoding.UTF8.GetBytes(key);
            byte[] keyIV = Encoding.UTF8.GetBytes(iv);
            var provider = new DESCryptoServiceProvider();
            using (var mStream = new MemoryStream())
            {
                // Invalid or null Base64 input throws here, outside the try, so that exception
                // reaches the caller instead of returning encryptedString.
                byte[] inData = System.Convert.FromBase64String(encryptedString);
                try
                {
                    using (var cStream = new CryptoStream(mStream, provider.CreateDecryptor(merKey, keyIV), CryptoStreamMode.Write))
                    {
                        cStream.Write(inData, 0, inData.Length);
                        cStream.FlushFinalBlock();
                    }
                    return Encoding.UTF8.GetString(mStream.ToArray());
                }
                catch
                {
                    //如果出现错误，返回原始字符串
                    return encryptedString;
                }
            }

        }
        #endregion
    }
}
