using System;
using System.Security.Cryptography;
using System.Text;
using NorvoVia.Sdk.Util;

namespace NorvoVia.Sdk
{
    /// <summary>
    /// 密钥与MAC计算：ANSI X9.19 MAC，KEK/工作密钥解密，PIN加密，登录密码的本地保存。
    /// 密钥均为十六进制字符串，双倍长密钥为32位。
    /// </summary>
    public class MacUtil
    {
        #region 基础加解密
        private static byte[] des(byte[] key, byte[] data, bool encrypt)
        {
            // An 8-byte key selects single DES, and a 16- or 24-byte key selects TripleDES. ECB
            // without padding requires data in whole 8-byte blocks, otherwise TransformFinalBlock
            // throws.
            SymmetricAlgorithm alg = key.Length == 8 ? (SymmetricAlgorithm)DES.Create() : TripleDES.Create();
            alg.Mode = CipherMode.ECB;
            alg.Padding = PaddingMode.None;
            ICryptoTransform t = encrypt ? alg.CreateEncryptor(key, null) : alg.CreateDecryptor(key, null);
            return t.TransformFinalBlock(data, 0, data.Length);
        }

        private static byte[] sub(byte[] b, int start, int length)
        {
            byte[] r = new byte[length];
            Array.Copy(b, start, r, 0, length);
            return r;
        }

        // 用密钥加密8字节0得到的校验值，取前4字节
        private static string checkValue(byte[] key)
        {
            return ByteUtil.getHexStr(des(key, new byte[8], true), 0, 4);
        }
        #endregion

        /// <summary>
        /// ANSI X9.19 MAC：数据补0到8的倍数，用左半密钥做DES-CBC，最后一块再用右半密钥解密、左半密钥加密
        /// </summary>
        public static string Mac_919(string key, string iv, string data)
        {
            try
            {
                byte[] k = ByteUtil.getHexByte(key);
                byte[] left = sub(k, 0, 8);
                byte[] d = ByteUtil.getHexByte(data);
                // iv must decode to 8 bytes. The block is XORed in place.
                byte[] block = string.IsNullOrEmpty(iv) ? new byte[8] : ByteUtil.getHexByte(iv);
                // Bytes past the end of d are never XORed, which pads with zeros. For example, 13
                // bytes give 2 blocks. Empty data still gives one block, which encrypts the IV
                // alone.
                int count = Math.Max(1, (d.Length + 7) / 8);
                for (int i = 0; i < count; i++)
                {
                    for (int j = 0; j < 8 && i * 8 + j < d.Length; j++)
                    {
                        block[j] ^= d[i * 8 + j];
                    }
                    block = des(left, block, true);
                }
                // A single-length key stops at the plain CBC result.
                if (k.Length >= 16)
                {
                    block = des(left, des(sub(k, 8, 8), block, false), true);
                }
                return ByteUtil.getHexStr(block);
            }
            catch
            {
                // 无密钥（未签到）时给出全0的MAC，由服务端拒绝
                return "0000000000000000";
            }
        }

        public static string ASC_2_HEX(string s)
        {
            return ByteUtil.getHexStr(Encoding.GetEncoding("GBK").GetBytes(s));
        }

        /// <summary>
        /// 用 rand + minuser 组成的双倍长密钥解密tag91，得到KEK；带4字节校验值时校验
        /// </summary>
        public static string getKekCrypted(byte[] kek, string rand, string minuser)
        {
            try
            {
                // Only the first 16 bytes are key material. Bytes 16 to 19, when present, are the
                // check value.
                byte[] kekKey = des(ByteUtil.getHexByte(rand + minuser), sub(kek, 0, 16), false);
                if (kek.Length >= 20 && checkValue(kekKey) != ByteUtil.getHexStr(kek, 16, 4))
                {
                    return null;
                }
                return ByteUtil.getHexStr(kekKey);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 用KEK解密工作密钥（tag92 PIN KEY，tag93 MAC KEY）：32位十六进制密文，可带8位校验值
        /// </summary>
        public static string calKeyByKek(string kek, byte[] data)
        {
            try
            {
                string s = Encoding.ASCII.GetString(data);
                byte[] key = des(ByteUtil.getHexByte(kek), ByteUtil.getHexByte(s.Substring(0, 32)), false);
                // checkValue yields upper-case hex, so the received check value is upper-cased
                // before comparing. Input shorter than 32 characters throws and returns null.
                if (s.Length >= 40 && checkValue(key) != s.Substring(32, 8).ToUpper())
                {
                    return null;
                }
                return ByteUtil.getHexStr(key);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// PIN块（ISO 9564 格式0，无卡号）：0 + 长度 + 密码，F补足16位，用PIN KEY加密为8字节
        /// </summary>
        public static byte[] encodePassword(string pin, string pinKey)
        {
            // For example, PIN "1234" gives "041234FFFFFFFFFF". The length is one hex digit, so a
            // 12-digit PIN writes "C".
            string block = ("0" + pin.Length.ToString("X") + pin).PadRight(16, 'F');
            try
            {
                return des(ByteUtil.getHexByte(pinKey), ByteUtil.getHexByte(block), true);
            }
            catch
            {
                return new byte[8];
            }
        }

        #region 登录密码本地保存：user:密文
        private static ICryptoTransform loginCipher(string user, bool encrypt)
        {
            TripleDES alg = TripleDES.Create();
            // The key depends on the user name alone, which lets decryptLoginPassword rebuild it
            // from the stored prefix.
            alg.Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(user));
            alg.IV = new byte[8];
            return encrypt ? alg.CreateEncryptor() : alg.CreateDecryptor();
        }

        public static string encryptLoginPassword(string user, string password)
        {
            byte[] b = Encoding.UTF8.GetBytes(password);
            // Returns only the ciphertext hex. The "user:" prefix is not added here.
            return ByteUtil.getHexStr(loginCipher(user, true).TransformFinalBlock(b, 0, b.Length));
        }

        public static string decryptLoginPassword(string stored)
        {
            try
            {
                // Splits at the first ':'. A value without one, or with bad hex, ends in the catch
                // and returns an empty string.
                int pos = stored.IndexOf(':');
                byte[] b = ByteUtil.getHexByte(stored.Substring(pos + 1));
                return Encoding.UTF8.GetString(loginCipher(stored.Substring(0, pos), false).TransformFinalBlock(b, 0, b.Length));
            }
            catch
            {
                return "";
            }
        }
        #endregion
    }
}
